// Stand-in for the maker's core library (Origami.Core), which is not to be had: only the members
// that the plug-in and the stand-in host call.
namespace Origami.Core {
  using System.IO;

  public class Language {
    public static readonly Language CurrentLanguage = new Language("English", string.Empty);

    private readonly string name;

    public Language(string name, string resourceSuffix) {
      this.name = name;
      this.ResourceSuffix = resourceSuffix;
    }

    /// <summary>Appended to a resource name, such as ".de"; empty for the neutral resources.</summary>
    public string ResourceSuffix { get; }

    public override string ToString() {
      return this.name;
    }
  }

  public static class GlobalHelper {
    /// <summary>Resolves a relative path against basePath; a rooted path is returned as it is.</summary>
    public static string GetPathRelativeTo(string path, string basePath) {
      return Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine(basePath, path));
    }
  }

  public class NameValueCouple {
    public NameValueCouple(string name, object value) {
      this.Name = name;
      this.Value = value;
    }

    public string Name { get; }
    public object Value { get; }

    public override string ToString() {
      return this.Name;
    }
  }
}

namespace Origami.Core.Trace {
  using System.Diagnostics;

  public static class TraceHelper {
    public static readonly TraceSwitch TraceSwitch = new TraceSwitch("Origami", "Trace level of the host and its plug-ins");

    public static void WriteLineIf(TraceLevel level, string message) {
      System.Diagnostics.Trace.WriteLineIf(TraceSwitch.Level >= level, message);
    }
  }
}
