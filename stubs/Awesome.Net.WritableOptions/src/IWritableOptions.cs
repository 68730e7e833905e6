// Stand-in for the NuGet package Awesome.Net.WritableOptions (not served by the registry here):
// only what the program uses — options that can be changed and written back to the settings file.

using Microsoft.Extensions.Options;

namespace Awesome.Net.WritableOptions;

public interface IWritableOptions<out T> : IOptions<T> where T : class, new()
{
    /// <summary> Изменяет настройки и записывает их секцию обратно в файл настроек (JSON). </summary>
    void Update(Action<T> applyChanges, bool reload = true);
}
