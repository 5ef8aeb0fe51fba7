using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IXRIRIO.View4.Tests
{
    /// <summary>
    /// A fresh folder for the user's settings and local data of one test class, so that the
    /// tests touch nothing of the machine's user.
    /// </summary>
    public class CTestFolder : IDisposable
    {
        public string path { get; private set; }

        public CTestFolder()
        {
            path = Path.Combine(Path.GetTempPath(), "View4.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(path, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(path, "data"));
        }

        public string file(string a_strName, string a_strContent)
        {
            string strPath = Path.Combine(path, a_strName);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllText(strPath, a_strContent);
            return strPath;
        }

        public void Dispose()
        {
            Directory.Delete(path, true);
        }
    }
}
