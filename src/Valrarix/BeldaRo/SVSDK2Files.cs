using Microsoft.Win32;
using System;
using System.Linq;
using System.IO;

namespace Valrarix.BeldaRo
{
    public class SVSDK2Files
    {
        /** 
        * Register entry for our normal installation dir:
        *    
        * Look for main installation dir for this app (that is the root directory that Valrarix apps
        * are installed to), as stored in the registry by the SDK installation.
        */
        public static string GetMainInstallationDir()
        {
            // The key is opened read-only under HKEY_LOCAL_MACHINE, and a missing key yields null,
            // not an exception.
            RegistryKey sdkInfo = Registry.LocalMachine.OpenSubKey(@"Software\Valrarix\SVSDK 2");
            if (sdkInfo == null)
            {
                throw new Exception("Can't read SDK 2 folder info from registry");
            }
            // A value that is absent also reads as null, which is why both checks throw the same
            // error.
            string retPath = (string)(sdkInfo.GetValue("InstallDir"));
            if (retPath == null)
            {
                throw new Exception("Can't read SDK 2 folder info from registry");
            }
            // A trailing backslash is removed so that callers joining paths get a single
            // separator.
            retPath = retPath.TrimEnd('\\');
            return retPath;
        }

        /** Full path of the file that contains the FPGA configuration for the SV01 products */
        public static string GetSVLM01BitFileName()
        {
            // This throws when the SDK registry entry is missing; the file itself is not checked
            // for existence.
            return System.IO.Path.Combine(SVSDK2Files.GetMainInstallationDir(), "CameraConfig", "SVLM01.bit");
        }

    }
}
