/*
 * Tests run the program end to end. Each test writes hex telegrams to a temp file, points
 * FTDI_PORT at it, and starts the program on a background thread, where the stubbed USB host reads
 * that file as an FTDI device. Start waits for layout and fills, then keeps both halves in fields
 * for IsOn and IsOff. WaitFor polls because the program updates the halves on its own thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.SPOT.Presentation;
using Microsoft.SPOT.Presentation.Controls;
using Microsoft.SPOT.Presentation.Media;
using Microsoft.SPOT.Presentation.Shapes;
using Xunit;

// FTDI_PORT is the process's, so the tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FEZCobraWindowAPP.Tests
{
	public class WindowTests
	{
		/// <summary>
		/// Set by Start, which takes the panel's first child as the right half and the second as
		/// the left.
		/// </summary>
		private Rectangle right;
		private Rectangle left;

		// Starts the program as Main does, on a thread of its own, with FTDI_PORT at port
		private MainWindow Start(string port)
		{
			// A null port deletes the variable, so the stub connects no device and the screen
			// keeps its start state.
			Environment.SetEnvironmentVariable("FTDI_PORT", port);
			MainWindow window = null;
			Thread thread = new Thread(() =>
			{
				Program program = new Program();
				window = program.CreateWindow();
				program.Run(window);
			});
			thread.SetApartmentState(ApartmentState.STA);
			// A background thread keeps the program's run loop from holding the test process open.
			thread.IsBackground = true;
			thread.Start();
			WaitFor(() => window != null && window.ActualWidth > 0);
			Panel panel = (Panel)window.Child;
			right = (Rectangle)panel.Children[0];
			left = (Rectangle)panel.Children[1];
			// Fills are read as Fill.Color, so the checks must wait until both are set.
			WaitFor(() => right.Fill != null && left.Fill != null);
			return window;
		}

		private static void WaitFor(Func<bool> condition)
		{
			// The loop polls up to 500 times at 10 ms each, about five seconds, and then the final
			// assert fails the test.
			for (int i = 0; i < 500 && !condition(); i++)
			{
				Thread.Sleep(10);
			}
			Assert.True(condition());
		}

		private static bool IsOn(Rectangle half)
		{
			return half.Fill.Color == Color.White && half.Stroke.Color == Color.Black;
		}

		private static bool IsOff(Rectangle half)
		{
			return half.Fill.Color == Color.Black && half.Stroke.Color == Color.White;
		}

		private static void Append(string path, string hex)
		{
			// Example: "00 A5 11" gives the bytes 0x00, 0xA5 and 0x11.
			byte[] bytes = hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
			using (FileStream file = new FileStream(path, FileMode.Append))
			{
				file.Write(bytes, 0, bytes.Length);
			}
		}

		[Fact]
		public void StartScreenShowsTwoBlackHalves()
		{
			MainWindow window = Start(null);

			Assert.Equal(SystemMetrics.ScreenWidth, window.ActualWidth);
			foreach (Rectangle half in new[] { right, left })
			{
				Assert.True(IsOff(half));
				Assert.Equal(window.ActualWidth / 2, half.Width);
				Assert.Equal(window.ActualHeight, half.Height);
			}
			Assert.Equal(HorizontalAlignment.Right, right.HorizontalAlignment);
			Assert.Equal(HorizontalAlignment.Left, left.HorizontalAlignment);
		}

		[Fact]
		public void SwitchTelegramsTurnHalvesOnAndOff()
		{
			// The file exists and is empty, so the stub can open it before any telegram arrives.
			string port = Path.GetTempFileName();
			Append(port, "A5 5A 0B 05 15 00 00 00 00 1A 43 39 30 EB");
			Start(port);
			WaitFor(() => IsOn(right) && IsOn(left));

			// 3: right off
			Append(port, "A5 5A 0B 05 30 00 00 00 00 1A 43 39 30 06");
			WaitFor(() => IsOff(right));
			Assert.True(IsOn(left));
		}

		[Fact]
		public void InvalidTelegramsChangeNothing()
		{
			string port = Path.GetTempFileName();
			// Each would turn the left half on (5), were it valid
			Append(port, "A5 5A 0B 05 50 00 00 00 00 1A 43 39 30 27"); // wrong checksum
			Append(port, "A5 5A 0B 05 50 00 00 00 00 1A 43 3A 30 27"); // another sender
			Append(port, "A5 5A 0B 05 50 00 00 00 00 1A 43 39 20 16"); // status bit 4 clear
			Append(port, "A5 5A 0B 06 50 00 00 00 00 1A 43 39 30 27"); // ORG 6
			Append(port, "00 A5 11"); // stray bytes
			Append(port, "A5 5A 0B 05 10 00 00 00 00 1A 43 39 30 E6"); // 1: right on
			// Starting after all writes makes the final valid telegram show that the invalid bytes
			// before it were read past.
			Start(port);

			WaitFor(() => IsOn(right));
			Assert.True(IsOff(left));
		}
	}
}
