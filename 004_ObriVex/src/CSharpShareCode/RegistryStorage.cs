using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Drawing;

namespace CSharpShareCode {
    /// <summary>
    /// Load the reference of current user default point.
    /// </summary>
    /// <returns>The reference of current user default point.</returns>
    public delegate Point DefaultPointDelegate();

    /// <summary>
    /// Load methods never throw for missing or bad data; they return the supplied default instead.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Save a point.
        /// </summary>
        /// <param name="key">The register key name.</param>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        void SavePoint(string key, int x, int y);

        /// <summary>
        /// Load a point from register.
        /// </summary>
        /// <param name="key">The register key name.</param>
        /// <param name="defaultPoint">The reference of user window default point.</param>
        /// <returns>The persist point.</returns>
        Point LoadPoint(string key, DefaultPointDelegate defaultPoint);

        /// <summary>
        /// Save integer value to register.
        /// </summary>
        /// <param name="key">the register key name.</param>
        /// <param name="value">the saved value.</param>
        void SaveInteger(string key, int value);

        /// <summary>
        /// Load an integer value from register.
        /// </summary>
        /// <param name="key">The register key name.</param>
        /// <param name="defaultInt">the default value.</param>
        /// <returns>The integer value.</returns>
        int LoadInteger(string key, int defaultInt);

        /// <summary>
        /// Load a string value from register.
        /// </summary>
        /// <param name="key">The register key name.</param>
        /// <param name="defaultString">the default value.</param>
        /// <returns>The string value.</returns>
        string LoadString(string key, string defaultString);

        /// <summary>
        /// Save string value to register.
        /// </summary>
        /// <param name="key">the register key name.</param>
        /// <param name="value">the saved value.</param>
        void SaveString(string key, string value);

    }

    /// <summary>
    /// The class used to save and load persist window setting.
    /// </summary>
    public class RegistryStorage : IStorage
    {
        /// <summary>
        /// Save the root key, "CurrentUser" in default. This key value is used for accessing registry.
        /// </summary>
        private RegistryKey m_rootKey;

        /// <summary>
        /// Construct a default constructor.
        /// </summary>
        public RegistryStorage()
            : this( Registry.CurrentUser ) {
        }

        /// <summary>
        /// Construct a window persistency class, the root key of window persistency is
        /// SOFTWARE\SelreLix\Going9.
        /// </summary>
        /// <param name="targetRegistryRootKey">the specific accessing root key.</param>
        public RegistryStorage( RegistryKey targetRegistryRootKey ) {
            // Every value is read and written under SOFTWARE\SelreLix\Going9 beneath this root, so
            // callers choose only the hive, not the branch.
            m_rootKey = targetRegistryRootKey;
        }

        /// <summary>
        /// Save the point to registry.
        /// </summary>
        /// <param name="key">Key indexer.</param>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public void SavePoint( string key, int x, int y ) {
            // A point is kept as two separate integer values named by suffix, so key "Main" writes
            // "MainX" and "MainY".
            SaveInteger( key + "X", x );
            SaveInteger( key + "Y", y );

        }

        /// <summary>
        /// Save an integer data.
        /// </summary>
        /// <param name="key">the register key refers to the integer key.</param>
        /// <param name="value">the saved value.</param>
        public void SaveInteger( string key, int value ) {
            // Integers are saved as decimal text, so -20 is stored as "-20" and read back by
            // Int32.Parse.
            SaveString( key, value.ToString() );
        }

        /// <summary>
        /// Save a string to registry.
        /// </summary>
        /// <param name="key">the target string key.</param>
        /// <param name="value">The accessing value.</param>
        public void SaveString( string key, string value ) {

            RegistryKey writeKey;
            // OpenSubKey returns null when the branch is absent on first use. The branch is then
            // created and reopened with write access before the value is set.
            using ( writeKey = m_rootKey.OpenSubKey( @"SOFTWARE\SelreLix\Going9", true ) ) {
                if ( writeKey == null ) {
                    m_rootKey.CreateSubKey( @"SOFTWARE\SelreLix\Going9" ).Close();
                    writeKey = m_rootKey.OpenSubKey( @"SOFTWARE\SelreLix\Going9", true );
                }
                // The value is always stored as a registry string, even for integers, which is why
                // loading parses the text back.
                writeKey.SetValue( key, value );
                // Flush pushes the change to the registry before the key is closed.
                writeKey.Flush();
                writeKey.Close();
            }

        }

        /// <summary>
        /// Load a point from registry.
        /// </summary>
        /// <param name="key">the registry key refers to X and Y in default, ie. keyX, keyY.</param>
        /// <param name="defaultPoint">the user default point.</param>
        /// <returns>The point value.</returns>
        public Point LoadPoint( string key, DefaultPointDelegate defaultPoint ) {
            try {
                // Both coordinates must read back, or the whole point falls back to the default.
                // The delegate is only called on failure, so a saved "MainX" with a missing
                // "MainY" still yields the default point.
                return new Point( LoadRegistryInteger( key + "X" ), LoadRegistryInteger( key + "Y" ) );
            } catch ( Exception ) {
                return defaultPoint();
            }

        }

        /// <summary>
        /// Load an integer data.
        /// </summary>
        /// <param name="key">the register key refers to the integer key.</param>
        /// <param name="defaultInt">the user default value.</param>
        /// <returns>the integer value.</returns>
        public int LoadInteger(string key, int defaultInt) {
            try {
                // Any missing, empty or non-numeric value returns defaultInt rather than throwing.
                return LoadRegistryInteger( key );
            } catch ( Exception ) {
                return defaultInt;
            }
        }

        ///<summary>
        ///Load an integer value from registry.
        ///</summary>
        ///<param name="key">The integer key.</param>
        ///<returns>The integer value.</returns>
        private int LoadRegistryInteger( string key ) {
            string str = "";
            int intValue = 0;
            try {
                str = LoadRegistryString( key );
                if ( str.Length == 0 )
                    throw new ApplicationException( "Got an empty value of registry key [" + key + "]." );
                // Non-numeric text or a value outside the Int32 range throws here and reaches the
                // caller as the wrapped exception.
                intValue = Int32.Parse( str );
            } catch ( Exception ex ) {
                Trace.WriteLine( ex.Message );
                throw new ApplicationException( "Cannot open registry key [" + key + "].", ex );
            }
            return intValue;
        }

        /// <summary>
        /// Load string data.
        /// </summary>
        /// <param name="key">the register key refers to the string key.</param>
        /// <param name="defaultString">the user default string.</param>
        /// <returns>the string value.</returns>
        public string LoadString( string key, string defaultString ) {
            try {
                // Saving an empty string makes a later load return defaultString, because empty
                // values are treated as unreadable.
                return LoadRegistryString( key );
            } catch ( Exception ) {
                return defaultString;
            }
        }
        /// <summary>
        /// Load an string value from registry.
        /// </summary>
        /// <param name="key">The string key.</param>
        /// <returns>The string value.</returns>
        private string LoadRegistryString( string key ) {
            string str = "";
            try {
                using ( RegistryKey readKey = m_rootKey.OpenSubKey( @"SOFTWARE\SelreLix\Going9", RegistryKeyPermissionCheck.ReadSubTree ) ) {
                    // A missing value comes back as "" and is then rejected as empty, so
                    // missing and empty values both surface as the same exception. If the
                    // branch does not exist, readKey is null and the failure is caught below.
                    str = readKey.GetValue( key, "" ).ToString();
                    readKey.Close();
                }
                if ( str.Length == 0 )
                    throw new ApplicationException( "Got an empty value of registry key [" + key + "]." );

            } catch ( Exception ex ) {
                // Every failure, including null keys and parse errors, is traced and rethrown as
                // one ApplicationException with the cause kept as the inner exception. The public
                // Load methods depend on this to map any failure to their default.
                Trace.WriteLine( ex.Message );
                throw new ApplicationException( "Cannot open registry key [" + key + "].", ex );
            }
            return str;
        }

    }
}
