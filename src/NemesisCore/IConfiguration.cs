using System.IO;

namespace NemesisCore
{
    /// <summary>
    /// A setting that is saved to and loaded from a text file.
    /// </summary>
    public interface IConfiguration
    {
        void SaveConfiguration(TextWriter streamWriter);

        void LoadConfiguration(TextReader streamReader);
    }
}
