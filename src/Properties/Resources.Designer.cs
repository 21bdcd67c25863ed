namespace Mellaza.Properties
{
    /// <summary>
    /// Strongly-typed access to Properties/Resources.resx, written by hand.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Mellaza.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The language table: one section per language, each naming its LCIDs.
        /// </summary>
        internal static string Lang
        {
            get { return ResourceManager.GetString("Lang"); }
        }

        internal static byte[] MainWnd_HP_LR
        {
            get { return (byte[])ResourceManager.GetObject("MainWnd_HP_LR"); }
        }

        internal static byte[] MainWnd_HP_RL
        {
            get { return (byte[])ResourceManager.GetObject("MainWnd_HP_RL"); }
        }

        internal static byte[] MainWnd_CPQ_LR
        {
            get { return (byte[])ResourceManager.GetObject("MainWnd_CPQ_LR"); }
        }

        internal static byte[] MainWnd_CPQ_RL
        {
            get { return (byte[])ResourceManager.GetObject("MainWnd_CPQ_RL"); }
        }
    }
}
