// Stand-in for SlimDX.DirectInput: only the members the games call. The keyboard is real: it
// listens to the key events of the window it is given. The mouse does not move, and no game
// controller is attached here.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SlimDX.DirectInput
{
	/// <summary>Keys by their DirectInput number; Escape is 53, as the games read it.</summary>
	public enum Key
	{
		Escape = 53,
		LeftArrow = 60, RightArrow, UpArrow, DownArrow,
		Z = 70, X, C,
		Space = 80, LeftShift, LeftControl
	}

	public enum DeviceClass { GameController }
	public enum DeviceEnumerationFlags { AttachedOnly }
	[Flags]
	public enum CooperativeLevel { Exclusive = 1, Foreground = 2 }
	[Flags]
	public enum ObjectDeviceType { RelativeAxis = 1, Axis = 2 }

	public class DirectInputException : Exception { }

	public class DeviceInstance
	{
		public Guid InstanceGuid { get; private set; }
	}

	public class DirectInput : IDisposable
	{
		public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
		{
			return new DeviceInstance[0];
		}

		public void Dispose() { }
	}

	/// <summary>What the three input devices share.</summary>
	public abstract class InputDevice : IDisposable
	{
		public virtual void SetCooperativeLevel(Control window, CooperativeLevel level) { }
		/// <summary>
		/// Acquire and Poll always succeed here; in DirectInput they can fail, for instance when
		/// the device is lost.
		/// </summary>
		public Result Acquire() { return new Result(); }
		public Result Poll() { return new Result(); }
		public void Unacquire() { }
		public void Dispose() { }
	}

	public class Keyboard : InputDevice
	{
		readonly HashSet<Key> pressed = new HashSet<Key>();

		public Keyboard(DirectInput directInput) { }

		public override void SetCooperativeLevel(Control window, CooperativeLevel level)
		{
			// Each call adds another pair of handlers and ignores the level; keys come from the
			// window's key events, not from the device as in DirectInput.
			window.KeyDown += (sender, e) => { Key? k = ToKey(e.KeyCode); if (k.HasValue) pressed.Add(k.Value); };
			window.KeyUp += (sender, e) => { Key? k = ToKey(e.KeyCode); if (k.HasValue) pressed.Remove(k.Value); };
		}

		public KeyboardState GetCurrentState()
		{
			return new KeyboardState(new HashSet<Key>(pressed));
		}

		static Key? ToKey(Keys code)
		{
			switch (code)
			{
				case Keys.Escape: return Key.Escape;
				case Keys.Left: return Key.LeftArrow;
				case Keys.Right: return Key.RightArrow;
				case Keys.Up: return Key.UpArrow;
				case Keys.Down: return Key.DownArrow;
				case Keys.Z: return Key.Z;
				case Keys.X: return Key.X;
				case Keys.C: return Key.C;
				case Keys.Space: return Key.Space;
				// Either Shift or Ctrl reads as the left one here, whereas DirectInput reports the
				// right keys separately.
				case Keys.ShiftKey: case Keys.LShiftKey: return Key.LeftShift;
				case Keys.ControlKey: case Keys.LControlKey: return Key.LeftControl;
				default: return null;
			}
		}
	}

	public class KeyboardState
	{
		readonly HashSet<Key> pressed;

		internal KeyboardState(HashSet<Key> pressed)
		{
			this.pressed = pressed;
		}

		public bool IsPressed(Key key)
		{
			return pressed.Contains(key);
		}
	}

	public class Mouse : InputDevice
	{
		public Mouse(DirectInput directInput) { }

		public MouseState GetCurrentState() { return new MouseState(); }
	}

	public class MouseState
	{
		public int X { get; private set; }
		public int Y { get; private set; }
		public int Z { get; private set; }

		public bool IsPressed(int button) { return false; }
	}

	public class Joystick : InputDevice
	{
		public Joystick(DirectInput directInput, Guid instance) { }

		public IList<DeviceObjectInstance> GetObjects() { return new DeviceObjectInstance[0]; }
		public ObjectProperties GetObjectPropertiesById(int id) { return new ObjectProperties(); }
		public JoystickState GetCurrentState() { return new JoystickState(); }
	}

	public class DeviceObjectInstance
	{
		public ObjectDeviceType ObjectType { get; private set; }
	}

	public class ObjectProperties
	{
		public void SetRange(int lowerBound, int upperBound) { }
	}

	public class JoystickState
	{
		public int X { get; private set; }
		public int Y { get; private set; }

		public bool[] GetButtons() { return new bool[0]; }
	}
}
