/*
 * Shows two half-screen rectangles and switches each between white and black according to frames
 * read from an FTDI USB serial device. Program builds a full-screen window and gives it focus. On
 * focus the window lays out the rectangles and listens for USB connections. A connected FTDI
 * device gets a 9600-baud 8N1 port and a 50 ms dispatcher timer, and each tick reads one frame,
 * checks it and applies its two commands. The port and the timer are replaced whenever another
 * FTDI device connects.
 */
using System;
using System.IO.Ports;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT.Presentation;
using Microsoft.SPOT.Presentation.Controls;
using Microsoft.SPOT.Presentation.Media;
using Microsoft.SPOT.Presentation.Shapes;
using Microsoft.SPOT.Input;
using GHIElectronics.NETMF.USBHost;

namespace FEZCobraWindowAPP
{
	public class MainWindow : Window
	{	
		private USBH_SerialUSB serialPort;
		private DispatcherTimer serialPortTimer;
		
		private Panel panel = new Panel();
		private Rectangle rightRectangle = new Rectangle();
		private Rectangle leftRectangle = new Rectangle();
		private SolidColorBrush brushBlack= new SolidColorBrush(Microsoft.SPOT.Presentation.Media.Color.Black);
        private SolidColorBrush brushWhite = new SolidColorBrush(Microsoft.SPOT.Presentation.Media.Color.White);
        private Pen penBlack = new Pen(Microsoft.SPOT.Presentation.Media.Color.Black);
		private Pen penWhite = new Pen(Microsoft.SPOT.Presentation.Media.Color.White);
		
		public MainWindow()
		{
			this.Child = panel;
			panel.Children.Add(rightRectangle);
			panel.Children.Add(leftRectangle);
		}
		
		protected override void OnGotFocus(FocusChangedEventArgs e)
		{
			base.OnGotFocus(e);
			
			// Each rectangle takes half the window width, e.g. 160 of 320 pixels, aligned to its
			// own side; both start black with a white outline.
			rightRectangle.Width = this.ActualWidth / 2;
			rightRectangle.Height = this.ActualHeight;
			rightRectangle.HorizontalAlignment = HorizontalAlignment.Right;
			rightRectangle.Stroke = penWhite;
			rightRectangle.Fill = brushBlack;
			
			leftRectangle.Width = this.ActualWidth / 2;
			leftRectangle.Height = this.ActualHeight;
			leftRectangle.HorizontalAlignment = HorizontalAlignment.Left;
			leftRectangle.Stroke = penWhite;
			leftRectangle.Fill = brushBlack;
			
			USBHostController.DeviceConnectedEvent += new USBH_DeviceConnectionEventHandler(DeviceConnectedEvent);
        }
		
		/// <summary>
		/// Devices of any type other than Serial_FTDI are ignored.
		/// </summary>
		private void DeviceConnectedEvent(USBH_Device device)
		{
			if (device.TYPE == USBH_DeviceType.Serial_FTDI)
			{
				// A device plugged in again replaces the one before it
				if (serialPortTimer != null)
				{
					serialPortTimer.Stop();
					serialPort.Close();
				}
				serialPort = new USBH_SerialUSB(device, 9600, Parity.None, 8, StopBits.One);
				// A timeout of -1 makes every Read below block until a byte arrives.
				serialPort.ReadTimeout = -1;
				serialPort.Open();
				
				// The timer runs on the window's dispatcher, so each tick, and the rectangle
				// changes it makes, run on the UI thread.
				serialPortTimer = new DispatcherTimer(this.Dispatcher);
				serialPortTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
				serialPortTimer.Tick += new Microsoft.SPOT.EventHandler(SerialPortTimer);
				serialPortTimer.Start();
			}
		}
		
		private void RightRectangleOn()
		{
			rightRectangle.Fill = brushWhite;
			rightRectangle.Stroke = penBlack;
		}
		
		private void RightRectangleOff()
		{
			rightRectangle.Fill = brushBlack;
			rightRectangle.Stroke = penWhite;
		}
		
		private void LeftRectangleOn()
		{
			leftRectangle.Fill = brushWhite;
			leftRectangle.Stroke = penBlack;
		}
		
		private void LeftRectangleOff()
		{
			leftRectangle.Fill = brushBlack;
			leftRectangle.Stroke = penWhite;
		}
		
		private void SerialPortTimer(Object o, Microsoft.SPOT.EventArgs e)
		{
			byte[] buf = new byte[0x1F + 1];
			bool isReadBreakFlag;
			int checkSum, org, dataLength;
			int[] components = new int[2];
			
			// Stopping first keeps further ticks from firing while this one waits on blocking
			// reads; it restarts at the end.
			serialPortTimer.Stop();
			
			// Wait for Data Start
			isReadBreakFlag = false;
			// Hunts for the two-byte header A5 5A. An A5 followed by any other byte restarts the
			// search at that byte, so A5 A5 5A still gives a header.
			do
			{
				while (buf[0] != 0xA5)
				{
					serialPort.Read(buf, 0, 1);
				}
				serialPort.Read(buf, 0, 1);
				isReadBreakFlag = (buf[0] == 0x5A) ? true : false;
			} while (!isReadBreakFlag);
			
			// Read 0
			serialPort.Read(buf, 0, 1);
			// The low five bits of this byte give the count; the whole byte also starts the
			// checksum sum.
			checkSum = buf[0];
			
			// Parse DataLength
			dataLength = buf[0] & 0x1F;//5
			
			// Read Data
			for (int i = 0; i < dataLength - 1; i++)
			{
				// Data bytes fill buf from index 0 and overwrite the count byte. For a count byte
				// of 0x2B, dataLength is 11, so 10 bytes land in buf[0] to buf[9].
				serialPort.Read(buf, i, 1);
				checkSum += buf[i];
			}
			
			// Get Data
			org = buf[0];
			// buf[5] to buf[8] form a big-endian 32-bit value; bit 4 of buf[9] is the control
			// flag.
			int fromCEID = (buf[5] << 24) | (buf[6] << 16) | (buf[7] << 8) | buf[8];
			int ctrlCode = (buf[9] >> 4) & 0x01;
			// The high and low nibbles of buf[1] are two separate commands, e.g. 0x15 gives 1 and
			// 5.
			components[0] = buf[1] >> 4;
			components[1] = buf[1] & 0x0F;
			
			// Read Remaining Data
			serialPort.Read(buf, 0, 1);

			// Check Sum and Control Code Check
			checkSum &= 0xFF;
			// The trailing byte must equal the low 8 bits of the count byte plus all the data
			// bytes; otherwise the frame is dropped.
			if (buf[0] == checkSum)
			{
				if (org == 5 && fromCEID == 0x1A4339 && ctrlCode == 0x01)
				{
					for (int i = 0; i < 2; i++)
					{
						// Within each nibble pair the high nibble is applied first; values other
						// than 1, 3, 5 and 7 do nothing.
						switch (components[i])
						{
							case 0x01:
								RightRectangleOn();
								break;
							case 0x03:
								RightRectangleOff();
								break;
							case 0x05:
								LeftRectangleOn();
								break;
							case 0x07:
								LeftRectangleOff();
								break;
						}
					}
				}
			}
			
			serialPortTimer.Start();
		}
	}

	public class Program : Application
	{
		private MainWindow mainWindow;
		
		public static void Main()
		{
			// Create and run the main window
			Program program = new Program();
			MainWindow window = program.CreateWindow();
			program.Run(window);
		}

		public MainWindow CreateWindow()
		{
			mainWindow = new MainWindow();
			
			// Set the size to the size of the screen
			mainWindow.Width = SystemMetrics.ScreenWidth;
			mainWindow.Height = SystemMetrics.ScreenHeight;
			
			// Set the visualibility
			mainWindow.Visibility = Visibility.Visible;
			
			// Set the focus
			Microsoft.SPOT.Input.Buttons.Focus(mainWindow);
			
			return mainWindow;
		}
	}
}
