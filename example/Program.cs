using System;
using System.IO;
using System.Reflection;

using FA;
using Fdt.Profibus;

namespace Welbetor.Identification.Profibus.Example
{
    /// <summary>
    /// Does the host's part: loads the plug-in, wires it to the bus stand-in and prints what it identifies.
    /// Usage: DEVICE_INFO.xml BUS.xml identify|vmr|status [ADDRESS]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The status mode also needs the address as a fourth argument; exit code 2 means bad
            // usage, and 1 means the device info was refused.
            if (args.Length < 3 || (args[2] == "status" && args.Length < 4))
            {
                Console.Error.WriteLine("Usage: DEVICE_INFO.xml BUS.xml identify|vmr|status [ADDRESS]");
                return 2;
            }
            IFdt1Identification identification = new ProfibusIdentification();
            ProfibusDpv1Channel channel = new ProfibusDpv1Channel(File.ReadAllText(args[1]), identification);
            if (!identification.Initialize(File.ReadAllText(args[0]), channel.Connect, channel.Transaction, channel.Disconnect, channel.Abort))
            {
                Console.Error.WriteLine("The device info XML was refused.");
                return 1;
            }
            // Every mode but status builds an identification, and only identify asks for details,
            // so vmr passes false.
            FADeviceScanInfoItem item = args[2] == "status" ? identification.GetStatusUpdate(args[3]) : identification.BuildFdt12Identification(args[2] == "identify");
            foreach (PropertyInfo property in typeof(FADeviceScanInfoItem).GetProperties())
            {
                Console.WriteLine("{0}: {1}", property.Name, property.GetValue(item));
            }
            return 0;
        }
    }
}
