/*
 * Turns DirectInput keyboard, mouse and the first attached game controller into one set of virtual
 * GI_BUTTON buttons, plus raw key and mouse readings. The constructor opens the devices and
 * SetDefaultSetting installs the key and button maps, but no device is read until SetDevice sets
 * its flag, because DeviceID_ starts at 0. GetState must be called once per frame before the query
 * methods. It fills the raw key and device-button arrays, then folds keys through KeyMap_ and
 * device buttons through ButtonMap_ into MappedButtonState_. Finally it derives edge and
 * auto-repeat flags by comparing with the previous call.
 */
using System;

namespace mygame
{
	using System.Windows.Forms;
	using SlimDX;
	using SlimDX.DirectInput;

	/****************************/
	/*DxLib20 -> DxLib30へ改変中*/
	/*今回の変更で互換性無くなってる所多し*/
	/****************************/
	//for Buttons
	internal class GInput : IDisposable
	{
		private const int BUTTON_MAX_ = (int) GI_BUTTON.GI_BUTTON_MAX;
		private Form form_;
		private bool FullScreen_;
		private int DeviceID_;
		private bool bButtonMap_;
		private bool bKeyMap_;

		private int MouseRX_;
		private int MouseRY_;
		private int MouseRZ_;
		private int MouseAX_;
		private int MouseAY_;

		/// <summary>
		/// Per virtual button: when set, GetState raises the edge flag again while the button stays
		/// held; RepeatFirst_ and RepeatSpan_ are counted in GetState calls.
		/// </summary>
		private bool[] bRepeat_ = new bool[BUTTON_MAX_];
		private int RepeatFirst_ = 10;
		private int RepeatSpan_ = 5;
		/// <summary>
		/// Stick dead zone in percent, 0 to 100: a direction counts once the axis is within
		/// 10*Sense_ of its end, so 30 means beyond ±700 on the ±1000 range set in the constructor.
		/// </summary>
		private int Sense_ = 30;

		//javastの仕様に合わせたため、int型を使用(bool型に置き換え可)
		private int[] ButtonMap_ = new int[BUTTON_MAX_];
		/// <summary>
		/// Target virtual button per DirectInput key number; -1 means the key feeds no button.
		/// </summary>
		private int[] KeyMap_ = new int[256];
		/// <summary>
		/// Held state after mapping, and beside it 1 where that state differs from the previous
		/// GetState call or a repeat fired.
		/// </summary>
		private int[] MappedButtonState_ = new int[BUTTON_MAX_];
		private int[] MappedButtonEdgeState_ = new int[BUTTON_MAX_];

		/// <summary>
		/// Raw device state before mapping: joystick directions and buttons and the three mouse
		/// buttons are stored at their GI_BUTTON indices.
		/// </summary>
		private int[] ButtonState_ = new int[BUTTON_MAX_];
		private int[] ButtonEdgeState_ = new int[BUTTON_MAX_];
		private int[] KeyState_ = new int[256];
		private int[] KeyEdgeState_ = new int[256];
		/// <summary>
		/// Number of consecutive GetState calls the mapped button has been held, kept only while
		/// repeat is on for it.
		/// </summary>
		private int[] RepeatCount_ = new int[BUTTON_MAX_];

		private DirectInput DI_;
		private Joystick Joystick_;
		private Keyboard Keyboard_;
		private Mouse Mouse_;
		private int JS_; //joystick接続状態  0:ok 3:notfound

		/// <summary>
		/// Bounds test for every array indexed by a virtual button; values outside it are ignored
		/// or read as not pressed.
		/// </summary>
		private bool GI_CHECK(GI_BUTTON x)
		{
			return (int) x >= 0 && (int) x < BUTTON_MAX_;
		}

		private bool GI_CHECK_KEY(int x)
		{
			return x >= 0 && x < 256;
		}

		//初期化
		//キーボード入力、マウス入力、ジョイスティック入力(最初に見つかった１つ)
		public GInput(Form form, bool FullScreen)
		{
			form_ = form;
			FullScreen_ = FullScreen;
			JS_ = 3;
			bButtonMap_ = bKeyMap_ = false;

			// ButtonMap_ starts as identity, so with mapping on each device button still reports
			// as itself until SetButtonMap redirects it.
			for (var i = 0; i < BUTTON_MAX_; i++)
			{
				bRepeat_[i] = false;
				ButtonMap_[i] = i;
				MappedButtonState_[i] = MappedButtonEdgeState_[i] = 0;
				ButtonState_[i] = ButtonEdgeState_[i] = 0;
				RepeatCount_[i] = 0;
			}
			for (var i = 0; i < 256; i++)
			{
				// -1 fails GI_CHECK in GetState, so no key feeds a button until SetKeyMap assigns
				// one.
				KeyMap_[i] = -1;
				KeyState_[i] = KeyEdgeState_[i] = 0;
			}

			MouseRX_ = MouseRY_ = MouseRZ_ = MouseAX_ = MouseAY_ = 0;

			// The defaults also switch both kinds of mapping on.
			SetDefaultSetting();

			DI_ = new DirectInput();
			Keyboard_ = null;
			Joystick_ = null;

			// Full screen takes the devices exclusively; a window only asks to read them while it
			// is in the foreground.
			var cooplevel = FullScreen_ ? CooperativeLevel.Exclusive | CooperativeLevel.Foreground :
				CooperativeLevel.Foreground;
			try
			{
				// If the constructor throws, the field stays null and GetState skips the keyboard;
				// the exception is swallowed so a missing device does not stop startup.
				Keyboard_ = new Keyboard(DI_);
				Keyboard_.SetCooperativeLevel(form_, cooplevel);
			}
			catch (DirectInputException)
			{
			}
			if (Keyboard_ != null)
				Keyboard_.Acquire();

			try
			{
				Mouse_ = new Mouse(DI_);
				Mouse_.SetCooperativeLevel(form_, cooplevel);
			}
			catch (DirectInputException)
			{
			}
			if (Mouse_ != null)
				Mouse_.Acquire();

			// The loop stops at the first controller for which both creation and
			// SetCooperativeLevel succeed; later controllers are ignored.
			foreach (var di in DI_.GetDevices(DeviceClass.GameController, DeviceEnumerationFlags.AttachedOnly))
			{
				try
				{
					Joystick_ = new Joystick(DI_, di.InstanceGuid);
					Joystick_.SetCooperativeLevel(form_, cooplevel);
					break;
				}
				catch (DirectInputException)
				{
				}
			}
			if (Joystick_ != null)
			{
				foreach (var doi in Joystick_.GetObjects())
				{
					// Each axis object gets the range -1000..1000, which the direction thresholds
					// in GetState assume.
					if ((doi.ObjectType & (ObjectDeviceType.RelativeAxis | ObjectDeviceType.Axis)) > 0)
						Joystick_.GetObjectPropertiesById((int) doi.ObjectType).SetRange(-1000, 1000);
				}
				// CheckDevice reports this 0 for a found joystick; it stays 3 when none was
				// opened.
				JS_ = 0;
				Joystick_.Acquire();
			}
		}

		~GInput()
		{
			Dispose();
		}

		/// <summary>
		/// Each field is released and then set to null, so a second call, such as the finalizer's
		/// after an explicit Dispose, does nothing.
		/// </summary>
		public void Dispose()
		{
			//念のため
			//Keyboard & Mouse & Joystick
			if (Keyboard_ != null)
			{
				Keyboard_.Unacquire();
				Keyboard_.Dispose();
				Keyboard_ = null;
			}
			if (Mouse_ != null)
			{
				Mouse_.Unacquire();
				Mouse_.Dispose();
				Mouse_ = null;
			}
			if (Joystick_ != null)
			{
				Joystick_.Unacquire();
				Joystick_.Dispose();
				Joystick_ = null;
			}
			if (DI_ != null)
			{
				DI_.Dispose();
				DI_ = null;
			}
		}

		//デバイスについて(Keyboard_,Mouse_,Joystick_)
		//ゲーム側は、キーボード、マウス、ジョイスティックについて考えずにプログラミングできるので楽

		//キー状態をゲーム関数の入力｢GI_BUTTON_｣で取得,その時キーマッピングを行い、｢GI_BUTTON_｣に変換
		//配列ButtonState_、 KeyState_、MappedButtonState_、MappedButtonEdgeState_に状態保存

		//ButtonState_,KeyState_は現在の状態
		//MappedButtonState_ は押している間on,MappedButtonEdgeState_は前フレームから変化した時on

		public void GetState()
		{
			//前のフレームのMappedButtonState_保存
			int i;
			// The previous mapped state is parked in the edge array and the mapped state cleared,
			// since everything below ORs into it; the XOR at the end turns the saved copy into
			// change flags.
			for (i = 0; i < BUTTON_MAX_; i++)
			{
				MappedButtonEdgeState_[i] = MappedButtonState_[i];
				MappedButtonState_[i] = 0;
			}
			//キーボード
			if ((DeviceID_ & (int) GI_DEVICE.GI_KEYBOARD) > 0 && Keyboard_ != null)
			{
				//念のためデバイスチェック
				var result = Keyboard_.Acquire(); //入力デバイスを取得する
				// The keyboard is acquired again every frame so it is regained after focus loss;
				// if that fails, the key arrays keep last frame's values.
				if (!result.IsFailure)
				{
					var state = Keyboard_.GetCurrentState();
					for (i = 0; i < 255; i++)
					{
						KeyEdgeState_[i] = KeyState_[i];
						// The edge gets old XOR new while the assignment stores the new state: old
						// 0, new 1 gives edge 1 and state 1; old 1, new 1 gives edge 0.
						KeyEdgeState_[i] ^= KeyState_[i] = state.IsPressed((Key) i) ? 1 : 0;
						// Keys feed MappedButtonState_ directly, bypassing ButtonMap_; a -1 or
						// out-of-range target fails GI_CHECK and is skipped.
						if (bKeyMap_ && GI_CHECK((GI_BUTTON) KeyMap_[i]))
							MappedButtonState_[KeyMap_[i]] |= KeyState_[i];
					}
				}
			}
			//ジョイスティック
			if ((DeviceID_ & (int) GI_DEVICE.GI_JOYSTICK1) > 0 && Joystick_ != null)
			{
				//念のためデバイスチェック
				var result = Joystick_.Poll(); //入力デバイスをポーリングする
				// A failed poll gets one reacquire and a second poll; if that fails too, the
				// joystick entries of ButtonState_ keep last frame's values.
				if (result.IsFailure)
				{
					result = Joystick_.Acquire();
					if (!result.IsFailure)
						result = Joystick_.Poll();
				}

				if (!result.IsFailure)
				{
					var state = Joystick_.GetCurrentState();
					for (i = 0; i <= (int) GI_BUTTON.GI_DOWN; i++)
						ButtonEdgeState_[i] = ButtonState_[i];
					//方向キー
					ButtonEdgeState_[(int) GI_BUTTON.GI_LEFT] ^=
						ButtonState_[(int) GI_BUTTON.GI_LEFT] = state.X > -1000 + 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_RIGHT] ^=
						ButtonState_[(int) GI_BUTTON.GI_RIGHT] = state.X < 1000 - 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_UP] ^=
						ButtonState_[(int) GI_BUTTON.GI_UP] = state.Y > -1000 + 10*Sense_ ? 0 : 1;
					ButtonEdgeState_[(int) GI_BUTTON.GI_DOWN] ^=
						ButtonState_[(int) GI_BUTTON.GI_DOWN] = state.Y < 1000 - 10*Sense_ ? 0 : 1;
					//ボタン
					var buttons = state.GetButtons();
					for (i = 0; i <= (int) GI_BUTTON.GI_BUTTON10; i++)
					{
						// Buttons beyond those the controller reports read as released.
						if (i < buttons.Length)
							ButtonEdgeState_[i] ^= ButtonState_[i] = buttons[i] ? 1 : 0;
						else
							ButtonEdgeState_[i] = ButtonState_[i] = 0;
					}
				}
			}
			//マウス
			if ((DeviceID_ & (int) GI_DEVICE.GI_MOUSE) > 0 && Mouse_ != null)
			{
				//念のためデバイスチェック
				var result = Mouse_.Acquire(); //入力デバイスを取得する
				if (!result.IsFailure)
				{
					result = Mouse_.Poll(); //入力デバイスをポーリングする
					if (!result.IsFailure)
					{
						var state = Mouse_.GetCurrentState();
						for (i = 0; i < 3; i++)
						{
							var j = i + (int) GI_BUTTON.GI_LBUTTON;
							ButtonEdgeState_[j] = ButtonState_[j];
							ButtonEdgeState_[j] ^= ButtonState_[j] = state.IsPressed(i) ? 1 : 0;
						}

						// Relative X/Y/Z are the motion DirectInput reports for this poll;
						// absolute X/Y come from the system cursor, converted to client
						// coordinates in a window and left in screen coordinates in full screen.
						MouseRX_ = state.X;
						MouseRY_ = state.Y;
						MouseRZ_ = state.Z;

						var ap = Cursor.Position;
						if (!FullScreen_)
							ap = form_.PointToClient(ap);
						MouseAX_ = ap.X;
						MouseAY_ = ap.Y;
					}
				}
			}

			//バッファされた状態を元に，ボタン状態を作成する
			for (i = 0; i < BUTTON_MAX_; i++)
			{
				// With mapping on, device button i lands only on ButtonMap_[i]; the defaults send
				// BUTTON4-6 to BUTTON1-3, so those three no longer report as themselves.
				if (bButtonMap_)
				{
					if (ButtonMap_[i] >= 0 && ButtonMap_[i] < BUTTON_MAX_)
						MappedButtonState_[ButtonMap_[i]] |= ButtonState_[i];
				}
				else
				{
					MappedButtonState_[i] |= ButtonState_[i];
				}
			}

			for (i = 0; i < BUTTON_MAX_; i++)
			{
				MappedButtonEdgeState_[i] ^= MappedButtonState_[i];
				if (bRepeat_[i])
				{
					// The count rises by one per call while held and resets on release. With
					// RepeatFirst_ 10 and RepeatSpan_ 5 the edge is forced on at counts 10, 15, 20
					// and so on, on top of the normal edge at count 1.
					RepeatCount_[i] = MappedButtonState_[i] > 0 ? RepeatCount_[i] + 1 : 0;
					if (MappedButtonState_[i] > 0 && RepeatCount_[i] >= RepeatFirst_ &&
					    (RepeatCount_[i] - RepeatFirst_)%RepeatSpan_ == 0)
						MappedButtonEdgeState_[i] = 1;
				}
			}
		}

		//Gamekey設定　横　左・上・右・下　Deviceキー 　左・上・右・下
		//キーマッピングへの対応

		//項目 : キーボード入力、 ジョイスティック入力、 マウス入力、ジョイパッド1、ボタン1,2,3
		//各ボタン用変数,bKeyMap_　: スイッチ(false:off true:on)

		/// <summary>
		/// デフォルトの設定を行います。
		/// </summary>
		public void SetDefaultSetting()
		{
			// Earlier maps are not cleared, so calling this after custom settings merges the
			// defaults into them.
			UseMapping(true);
			SetButtonMap(GI_BUTTON.GI_BUTTON4, GI_BUTTON.GI_BUTTON1);
			SetButtonMap(GI_BUTTON.GI_BUTTON5, GI_BUTTON.GI_BUTTON2);
			SetButtonMap(GI_BUTTON.GI_BUTTON6, GI_BUTTON.GI_BUTTON3);
			UseKeyMapping(true);
			SetKeyMap(SlimDX.DirectInput.Key.LeftArrow, GI_BUTTON.GI_LEFT);
			SetKeyMap(SlimDX.DirectInput.Key.RightArrow, GI_BUTTON.GI_RIGHT);
			SetKeyMap(SlimDX.DirectInput.Key.UpArrow, GI_BUTTON.GI_UP);
			SetKeyMap(SlimDX.DirectInput.Key.DownArrow, GI_BUTTON.GI_DOWN);
			SetKeyMap(SlimDX.DirectInput.Key.Z, GI_BUTTON.GI_BUTTON1);
			SetKeyMap(SlimDX.DirectInput.Key.X, GI_BUTTON.GI_BUTTON2);
			SetKeyMap(SlimDX.DirectInput.Key.C, GI_BUTTON.GI_BUTTON3);
			SetKeyMap(SlimDX.DirectInput.Key.Space, GI_BUTTON.GI_BUTTON1);
			SetKeyMap(SlimDX.DirectInput.Key.LeftShift, GI_BUTTON.GI_BUTTON2);
			SetKeyMap(SlimDX.DirectInput.Key.LeftControl, GI_BUTTON.GI_BUTTON3);
		}

		public void SetDevice(GI_DEVICE Dev)
		{
			// Only the two lowest bits of the value survive; GetState reads a device only when its
			// flag has a bit among them.
			DeviceID_ = (int) Dev&3;
		}

		public int CheckDevice(GI_DEVICE Dev)
		{
			// 0 means a controller was opened, 3 none; every other device gives -1.
			if (Dev == GI_DEVICE.GI_JOYSTICK1)
				return JS_;
			return -1;
		}

		public void SetSensitivity(int Val)
		{
			// Out-of-range values are clamped, e.g. 150 becomes 100 and -5 becomes 0.
			Sense_ = Math.Min(100, Math.Max(0, Val));
		}

		/// <summary>
		/// ｢GI_BUTTON_｣で取得された入力状態を得る
		/// </summary>
		/// <param name="ButtonID"></param>
		/// <returns></returns>
		public bool Button(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) && MappedButtonState_[(int) ButtonID] > 0;
		}

		/// <summary>
		/// True on press frames, release frames and repeat frames alike.
		/// </summary>
		public bool ButtonEdge(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) && MappedButtonEdgeState_[(int) ButtonID] > 0;
		}

		/// <summary>
		/// Held plus edge: the press frame and repeat frames, never the release frame.
		/// </summary>
		public bool ButtonPress(GI_BUTTON ButtonID)
		{
			return GI_CHECK(ButtonID) &&
				   (MappedButtonState_[(int) ButtonID] > 0 && MappedButtonEdgeState_[(int) ButtonID] > 0);
		}

		//カーソル操作用
		public int CursorLR()
		{
			//左右ボタン押下なら、-1or1
			if (MappedButtonState_[(int) GI_BUTTON.GI_LEFT] > 0)
				return -1;
			// Reached only when left is not held, so holding both gives -1.
			if (MappedButtonState_[(int) GI_BUTTON.GI_RIGHT] > 0)
				return 1;
			return 0;
		}

		public int CursorUD()
		{
			//上下ボタン押下なら、-1or1
			if (MappedButtonState_[(int) GI_BUTTON.GI_UP] > 0)
				return -1;
			if (MappedButtonState_[(int) GI_BUTTON.GI_DOWN] > 0)
				return 1;
			return 0;
		}

		/// <summary>
		/// 指定したキーの入力状態を得る
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public int Key(int ID)
		{
			// Gives 1 or 0 from the last GetState, and -1 for an ID outside 0..255.
			if (GI_CHECK_KEY(ID))
				return KeyState_[ID];
			return -1;
		}

		public int KeyEdge(int ID)
		{
			if (GI_CHECK_KEY(ID))
				return KeyEdgeState_[ID];
			return -1;
		}

		public void UseRepeat(GI_BUTTON ButtonID, bool b)
		{
			if (GI_CHECK(ButtonID))
			{
				bRepeat_[(int) ButtonID] = b;
				// The count restarts so the first repeat waits the full RepeatFirst_ again.
				RepeatCount_[(int) ButtonID] = 0;
			}
		}

		public void SetRepeatFirst(int frame)
		{
			RepeatFirst_ = Math.Max(0, frame);
		}

		public void SetRepeatSpan(int frame)
		{
			// At least 1, so the modulo in GetState never divides by zero.
			RepeatSpan_ = Math.Max(1, frame);
		}

		public void UseMapping(bool b)
		{
			bButtonMap_ = b;
		}

		public void SetButtonMap(GI_BUTTON ButtonID, GI_BUTTON MapTo)
		{
			if (GI_CHECK(ButtonID) && GI_CHECK(MapTo))
				ButtonMap_[(int) ButtonID] = (int) MapTo;
		}

		public void ClearButtonMap()
		{
			// Restores identity but leaves the mapping switch as it was.
			for (var i = 0; i < BUTTON_MAX_; i++)
				ButtonMap_[i] = i;
		}

		public void UseKeyMapping(bool b)
		{
			bKeyMap_ = b;
		}

		//キー入力をコントローラ入力に置き換える
		/// <summary>
		/// キーマッピングの設定を行う
		/// </summary>
		/// <param name="Key"></param>
		/// <param name="MapTo"></param>
		public void SetKeyMap(Key Key, GI_BUTTON MapTo)
		{
			// The target is not checked here; GetState skips any target outside the button range.
			if (GI_CHECK_KEY((int) Key))
				KeyMap_[(int) Key] = (int) MapTo;
		}

		//全キー入力を解除
		public void ClearKeyMap()
		{
			for (var j = 0; j < 256; j++)
				KeyMap_[j] = -1;
		}

		//マウス関係の関数
		public int GetMouseX(bool relative)//マウスX軸入力
		{
			// Both values come from the last GetState that read the mouse.
			return relative ? MouseRX_ : MouseAX_;
		}

		public int GetMouseY(bool relative)//マウスY軸入力
		{
			return relative ? MouseRY_ : MouseAY_;
		}

		public int GetMouseZ()//マウスZ軸入力
		{
			return MouseRZ_;
		}
	};
}
