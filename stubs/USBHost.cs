// Stand-in for GHI's USB host library, to run off the board: when the environment variable
// FTDI_PORT names a path, an FTDI serial device is plugged in, and what it receives is read from that path.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace GHIElectronics.NETMF.USBHost
{
	public enum USBH_DeviceType
	{
		Serial_FTDI,
	}

	public class USBH_Device
	{
		public readonly USBH_DeviceType TYPE;
		internal readonly string port;

		internal USBH_Device(USBH_DeviceType type, string port)
		{
			TYPE = type;
			this.port = port;
		}
	}

	public delegate void USBH_DeviceConnectionEventHandler(USBH_Device device);

	public static class USBHostController
	{
		// The device is plugged in from the start, so each handler hears of it as it subscribes
		public static event USBH_DeviceConnectionEventHandler DeviceConnectedEvent
		{
			add
			{
				string port = Environment.GetEnvironmentVariable("FTDI_PORT");
				if (port != null)
				{
					value(new USBH_Device(USBH_DeviceType.Serial_FTDI, port));
				}
			}
			remove
			{
			}
		}
	}

	public class USBH_SerialUSB
	{
		private USBH_Device device;
		private Stream stream;

		public int ReadTimeout;

		public USBH_SerialUSB(USBH_Device device, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			this.device = device;
		}

		public void Open()
		{
			stream = new FileStream(device.port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
		}

		public void Close()
		{
			stream.Close();
		}

		// Waits until at least one byte is there, as the board does with ReadTimeout -1:
		// at the end of a file, until more is appended
		public int Read(byte[] buffer, int offset, int count)
		{
			int read;
			while ((read = stream.Read(buffer, offset, count)) == 0)
			{
				Thread.Sleep(10);
			}
			return read;
		}
	}
}
