// Stand-in for the .NET Micro Framework pieces that src/ uses, to run off the board:
// the board's display is a Windows Forms window, drawn with System.Drawing.
using System;
using System.Collections.Generic;
using System.Resources;

namespace Microsoft.SPOT
{
	/// <summary>
	/// Imitates the Micro Framework display classes with a Windows Forms window: Application.Run
	/// sizes a form to the screen, each paint draws the window's element tree through
	/// System.Drawing, and every DispatcherTimer tick forces a repaint.
	/// </summary>
	public delegate void EventHandler(object sender, EventArgs e);

	public class EventArgs
	{
	}

	public class Font
	{
	}

	public static class ResourceUtility
	{
		public static object GetObject(ResourceManager manager, Enum id)
		{
			return manager.GetObject(id.ToString());
		}
	}

	public class Dispatcher
	{
		internal System.Windows.Forms.Form screen;
	}

	// Ticks on the window's loop, which repaints the screen after each tick
	public class DispatcherTimer
	{
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

		public event EventHandler Tick;

		public DispatcherTimer(Dispatcher dispatcher)
		{
			timer.Tick += delegate
			{
				Tick(this, new EventArgs());
				dispatcher.screen.Refresh();
			};
		}

		public TimeSpan Interval
		{
			set { timer.Interval = (int)value.TotalMilliseconds; }
		}

		public void Start()
		{
			timer.Start();
		}

		public void Stop()
		{
			timer.Stop();
		}
	}

	public class Application
	{
		// Shows the window on the screen and runs its loop until the screen is closed
		public void Run(Presentation.Window window)
		{
			System.Windows.Forms.Form screen = new System.Windows.Forms.Form();
			screen.ClientSize = new System.Drawing.Size(Presentation.SystemMetrics.ScreenWidth, Presentation.SystemMetrics.ScreenHeight);
			window.Dispatcher.screen = screen;
			screen.Load += delegate
			{
				// The window's layout fills the screen, then the focused element gets the focus
				window.ActualWidth = screen.ClientSize.Width;
				window.ActualHeight = screen.ClientSize.Height;
				Input.Buttons.focused.GotFocus();
			};
			screen.Paint += delegate(object sender, System.Windows.Forms.PaintEventArgs e)
			{
				window.Render(e.Graphics, window.ActualWidth);
			};
			System.Windows.Forms.Application.Run(screen);
		}
	}
}

namespace Microsoft.SPOT.Hardware
{
}

namespace Microsoft.SPOT.Input
{
	public class FocusChangedEventArgs : EventArgs
	{
	}

	public static class Buttons
	{
		internal static Presentation.UIElement focused;

		public static void Focus(Presentation.UIElement element)
		{
			// Only records the element; its GotFocus runs once, when the window loads, whereas on
			// the board Focus moves the focus at once and raises the focus events.
			focused = element;
		}
	}
}

namespace Microsoft.SPOT.Presentation
{
	public enum HorizontalAlignment
	{
		Left,
		Right,
	}

	public enum Visibility
	{
		Visible,
	}

	// The board's 4.3" display
	public static class SystemMetrics
	{
		public const int ScreenWidth = 480;
		public const int ScreenHeight = 272;
	}

	public abstract class UIElement
	{
		public int Width;
		public int Height;
		public HorizontalAlignment HorizontalAlignment;
		public Visibility Visibility;

		public int ActualWidth { get; internal set; }
		public int ActualHeight { get; internal set; }

		protected virtual void OnGotFocus(Input.FocusChangedEventArgs e)
		{
		}

		internal void GotFocus()
		{
			OnGotFocus(new Input.FocusChangedEventArgs());
		}

		// Draws the element at its alignment within an area this wide
		internal abstract void Render(System.Drawing.Graphics graphics, int width);
	}

	public class Window : UIElement
	{
		public UIElement Child;
		public readonly Dispatcher Dispatcher = new Dispatcher();

		internal override void Render(System.Drawing.Graphics graphics, int width)
		{
			Child.Render(graphics, width);
		}
	}
}

namespace Microsoft.SPOT.Presentation.Controls
{
	public class Panel : UIElement
	{
		public readonly List<UIElement> Children = new List<UIElement>();

		internal override void Render(System.Drawing.Graphics graphics, int width)
		{
			foreach (UIElement child in Children)
			{
				child.Render(graphics, width);
			}
		}
	}
}

namespace Microsoft.SPOT.Presentation.Media
{
	// 0x00BBGGRR, as on the board
	public enum Color : uint
	{
		Black = 0x000000,
		White = 0xFFFFFF,
	}

	public class SolidColorBrush
	{
		public readonly Color Color;

		public SolidColorBrush(Color color)
		{
			Color = color;
		}
	}

	public class Pen
	{
		public readonly Color Color;

		public Pen(Color color)
		{
			Color = color;
		}
	}
}

namespace Microsoft.SPOT.Presentation.Shapes
{
	using Microsoft.SPOT.Presentation.Media;

	public class Rectangle : UIElement
	{
		public SolidColorBrush Fill;
		public Pen Stroke;

		// Filled, and outlined one pixel wide
		internal override void Render(System.Drawing.Graphics graphics, int width)
		{
			int x = HorizontalAlignment == HorizontalAlignment.Right ? width - Width : 0;
			using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(ToDrawing(Fill.Color)))
			{
				graphics.FillRectangle(brush, x, 0, Width, Height);
			}
			using (System.Drawing.Pen pen = new System.Drawing.Pen(ToDrawing(Stroke.Color)))
			{
				graphics.DrawRectangle(pen, x, 0, Width - 1, Height - 1);
			}
		}

		private static System.Drawing.Color ToDrawing(Color color)
		{
			uint bgr = (uint)color;
			return System.Drawing.Color.FromArgb((int)(bgr & 0xFF), (int)(bgr >> 8 & 0xFF), (int)(bgr >> 16 & 0xFF));
		}
	}
}
