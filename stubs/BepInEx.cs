// Stand-in for BepInEx's logging: a named log source that writes to the console.
namespace BepInEx.Logging
{
  public class ManualLogSource
  {
    public string SourceName { get; private set; }

    public ManualLogSource(string sourceName) { SourceName = sourceName; }

    public void LogWarning(object data) { System.Console.WriteLine("[Warning:" + SourceName + "] " + data); }
  }
}
