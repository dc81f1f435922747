using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace ManilaBirthday.Properties
{
    internal class Resources
    {
        private static ResourceManager _resMgr;
        private static CultureInfo _resCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resMgr == null)
                {
                    _resMgr = new ResourceManager("ManilaBirthday.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resMgr;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return _resCulture;
            }
            set
            {
                _resCulture = value;
            }
        }
    }
}
