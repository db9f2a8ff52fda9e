// Does the host's part: loads the plug-in, prints its labels and, given a film
// (original title, then director and year), looks it up.
using System;
using Core;

IPlugin plugin = new Italian.Italian();
foreach (var property in typeof(IPlugin).GetProperties())
{
    Console.WriteLine(property.Name + ": " + property.GetValue(plugin));
}

if (args.Length > 0)
{
    var scheda = new Synopsis { OriginalName = args[0] };
    scheda.Values["director"] = new[] { args.Length > 1 && args[1] != "" ? args[1] : "NA" };
    scheda.Values["year"] = new[] { args.Length > 2 && args[2] != "" ? args[2] : "NA" };
    Console.WriteLine();
    Console.WriteLine(plugin.GetDescription(ref scheda) ? "A site matched." : "No site matched.");
    Console.WriteLine("Name: " + scheda.Name);
    Console.WriteLine("Description: " + (scheda.Values.TryGetValue("description", out var description) ? description[0] : ""));
    Console.WriteLine("Poster: " + scheda.Image.Address);
}
