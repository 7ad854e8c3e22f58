using System;
using System.Collections.Generic;

namespace OVIMEUIManaged
{
    /// <summary>
    /// Configuration storage.
    /// </summary>
    class GoingKernelRootStorage
    {
        /// <summary>
        /// Configuration storage.
        /// </summary>
        public static Dictionary<String, Dictionary<String, String>> Configs =
            new Dictionary<String, Dictionary<String,string>>();
    }
}
