// Stand-in devices for running the HAL without hardware (see the README's stand-in table):
//   mono DeviceStandIns.exe tmc  (--tcp PORT | --pty ./COM5) [--eeprom-file F] [--ref-ms MS]
//   mono DeviceStandIns.exe led  (--tcp PORT | --pty ./COM3) [--eeprom HEX] [--firmware N]
//   mono DeviceStandIns.exe axes (--tcp PORT | --pty ./COM6)
//   mono DeviceStandIns.exe sdk-registry DIR   (the camera SDK's install folder, registry key
//                                               HKLM\Software\Valrarix\SVSDK 2\InstallDir)
// On --tcp 0 a free port is taken. The line "listening <port or pty>" is printed when ready.
using System;
using System.Collections.Generic;

namespace DeviceStandIns
{
    static class Program
    {
        static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 1; i + 1 < args.Length; i += 2)
                opt[args[i]] = args[i + 1];
            string v;
            IDevice device;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "tmc":
                    TmcDevice tmc = new TmcDevice(opt.TryGetValue("--eeprom-file", out v) ? v : null);
                    if (opt.TryGetValue("--ref-ms", out v)) tmc.CoarseReferenceMs = int.Parse(v);
                    device = tmc;
                    break;
                case "led":
                    device = new LedDevice(opt.TryGetValue("--eeprom", out v) ? v : null,
                        opt.TryGetValue("--firmware", out v) ? byte.Parse(v) : (byte)7);
                    break;
                case "axes":
                    device = new AxesHostDevice();
                    break;
                case "sdk-registry":
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Valrarix\SVSDK 2"))
                        key.SetValue("InstallDir", System.IO.Path.GetFullPath(args[1]));
                    return 0;
                default:
                    Console.Error.WriteLine("usage: DeviceStandIns (tmc|led|axes) (--tcp PORT | --pty PATH) [options]");
                    return 2;
            }
            if (opt.TryGetValue("--tcp", out v))
                Link.ServeTcp(device, int.Parse(v), port => Ready(port.ToString()));
            else if (opt.TryGetValue("--pty", out v))
                Link.ServePty(device, v, Ready);
            else
                return 2;
            return 0;
        }

        static void Ready(string where)
        {
            Console.WriteLine("listening " + where);
            Console.Out.Flush();
        }
    }
}
