// Stand-in for the NuGet package Awesome.Net.WritableOptions (not served by the registry here):
// writes the changed section back into the JSON settings file and reloads the configuration.

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Awesome.Net.WritableOptions;

public class WritableOptions<T> : IWritableOptions<T> where T : class, new()
{
    private readonly IOptionsMonitor<T> _options;
    private readonly IConfigurationRoot? _configuration;
    private readonly string _section;
    private readonly string _file;

    public WritableOptions(IOptionsMonitor<T> options, IConfigurationRoot? configuration, string section, string file)
    {
        _options = options;
        _configuration = configuration;
        _section = section;
        _file = Path.IsPathRooted(file) ? file : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
    }

    public T Value => _options.CurrentValue;

    public void Update(Action<T> applyChanges, bool reload = true)
    {
        var root = File.Exists(_file) ? JObject.Parse(File.ReadAllText(_file)) : new JObject();
        var sectionObject = root.TryGetValue(_section, out var section)
            ? section.ToObject<T>() ?? new T()
            : new T();

        applyChanges(sectionObject);

        root[_section] = JObject.FromObject(sectionObject);
        File.WriteAllText(_file, root.ToString(Formatting.Indented));

        if (reload && _configuration != null)
        {
            _configuration.Reload();
        }
        else
        {
            // Без перезагрузки конфигурации текущее значение меняется в памяти.
            applyChanges(Value);
        }
    }
}
