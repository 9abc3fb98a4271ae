// Writes Resources/ResourceMapper.bytes as the engine's editor did for the game: the map from asset name to its path
// under Resources, in the layout src/ResourceMapper.cs reads. Run with Mono (see make-resource-mapper.sh): the file's id
// is "RESOURCE_MAPPER".GetHashCode() as the runtime computes it, and the game checks it with the same runtime.
using System;
using System.IO;
using System.Linq;

static class ResourceMapperWriter
{
	static readonly string[] sAssetExtensions = { ".txt", ".bytes", ".csv", ".xml", ".json", ".png", ".wav", ".guiskin", ".asset" };

	static int Main(string[] args)
	{
		string root = Path.GetFullPath(args.Length > 0 ? args[0] : "Resources");
		var assets = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
			.Where(f => sAssetExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
			.Select(f => f.Substring(root.Length + 1).Replace('\\', '/'))
			.Select(f => new { Path = f.Substring(0, f.Length - Path.GetExtension(f).Length), Name = Path.GetFileNameWithoutExtension(f) })
			.Where(a => a.Path != "ResourceMapper")
			.OrderBy(a => a.Path, StringComparer.Ordinal).ToList();
		var repeated = assets.GroupBy(a => a.Name).Where(g => g.Count() > 1).ToList();
		foreach (var g in repeated) Console.Error.WriteLine("name used twice: " + string.Join(", ", g.Select(a => a.Path)));
		if (repeated.Count > 0) return 1;
		using (var w = new BinaryWriter(File.Create(Path.Combine(root, "ResourceMapper.bytes"))))
		{
			w.Write("RESOURCE_MAPPER".GetHashCode());
			w.Write(1);
			w.Write(assets.Count);
			foreach (var a in assets) { w.Write(a.Path); w.Write(a.Name); }
		}
		Console.WriteLine("ResourceMapper.bytes: " + assets.Count + " assets, id " + "RESOURCE_MAPPER".GetHashCode());
		return 0;
	}
}
