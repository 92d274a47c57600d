/*
 * Exposes two per-user boolean settings through the base class's string getValue and setValue,
 * storing true as "1" and false as "0".
 */
namespace LargeXMLviewer.Classes
{
    public class  RegistryStorage:TorriNo.RegistryStorage
    {
        public RegistryStorage(string appNameforRegistry) : base(appNameforRegistry, TorriNo.RegistryStorageType.CURRENT_USER)
        {
        }

        /// <summary>
        /// Hledat za použití regulárního výrazu
        /// </summary>
        public bool SearchRegExp
        {
            get { return getValue("SearchRegExp", "0") == "1"; }
            set { setValue("SearchRegExp", value ? "1" : "0"); }
        }

        public bool ValidateOnStart
        {
            // The fallback here is "1", so validation is on until turned off; any other stored
            // text reads as false.
            get { return getValue("ValidateOnStart", "1") == "1"; }
            set { setValue("ValidateOnStart", value ? "1" : "0"); }
        }
    }
}
