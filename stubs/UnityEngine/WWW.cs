// Stand-in for Unity's UnityEngine.WWW, written for this project: a request for a local file ("file://"
// URL or a plain path), read at once, so isDone is true when the constructor returns.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        private readonly string m_Text;

        /// <summary>Reads the file; when it cannot be read, text is empty and an error is logged as a
        /// warning (as Unity reports a failed request in WWW.error, not the console).</summary>
        public WWW(string url)
        {
            string path = url ?? "";
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
                // file:///C:/x on Windows
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                    path = path.Substring(1);
                path = Uri.UnescapeDataString(path);
            }
            try
            {
                m_Text = File.ReadAllText(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                m_Text = "";
                Debug.LogWarning("WWW: cannot read '" + url + "': " + e.Message);
            }
        }

        public bool isDone { get { return true; } }

        /// <summary>The file's text ("" when it could not be read).</summary>
        public string text { get { return m_Text; } }
    }
}
