// Stand-in for the part of the .NET Framework's Microsoft.VisualBasic.dll that linkboy uses:
// Microsoft.VisualBasic.Devices.Computer.Ports.SerialPortNames (001_part/src/MySerialPort.cs).
// Debian's Mono has no Microsoft.VisualBasic.dll; linkboy compiles against the framework's reference
// assembly, and Mono loads this library, copied next to linkboy.exe, in its place.
// As on .NET Framework, SerialPortNames is the list of System.IO.Ports.SerialPort.GetPortNames().
using System.Collections.ObjectModel;
using System.IO.Ports;

namespace Microsoft.VisualBasic.Devices
{
	public class Ports
	{
		public ReadOnlyCollection<string> SerialPortNames
		{
			get { return new ReadOnlyCollection<string>(SerialPort.GetPortNames()); }
		}
	}

	public class Computer
	{
		Ports myPorts = new Ports();

		public Ports Ports
		{
			get { return myPorts; }
		}
	}
}
