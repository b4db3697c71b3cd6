// Stand-in for the Nemesis licence service, which can't be had here. It always refuses: no
// communication plugin is licensed, and nothing in this file or elsewhere can change that.
namespace NemesisCore
{
    public sealed class NemesisLicense
    {
        public static readonly NemesisLicense Instance = new NemesisLicense();

        private NemesisLicense()
        {
        }

        public bool SupportedClip
        {
            get { return false; }
        }

        public bool SupportedUds
        {
            get { return false; }
        }

        public bool SupportedJ1939
        {
            get { return false; }
        }

        public bool SupportedJ1939CPP
        {
            get { return false; }
        }
    }
}
