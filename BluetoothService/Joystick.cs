/*
 * Polls a Winmm joystick on a background task and turns changes in its buttons and point-of-view
 * hat into Windows Forms key values for a callback. ListenJoykey reads a JoyInfoEx snapshot
 * through joyGetPosEx once per period and compares it with the last snapshot it kept, using
 * JoyInfoEx.Equals. A changed snapshot goes to JoyInfoExToKey, and only keys other than None reach
 * the callback. JoyInfoEx is passed by reference to native code, so its field order has to stay as
 * declared.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace BluetoothService
{
    class Joystick
    {
        const string DLL_PATH = "Winmm.dll";
        public const int MAXPNAMELEN = 32;  // max product name length (including NULL)
        public const int MAXERRORLENGTH = 256; // max error text length (including NULL)
        public const int MAX_JOYSTICKOEMVXDNAME = 260; // max oem vxd name length (including NULL)
        public const int MMSYSERR_BASE = 0;

        [DllImport(DLL_PATH)]
        public static extern MMRESULT joySetCapture(IntPtr hwnd, int joyId, int period, bool changed);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyReleaseCapture(int joyid);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetPosEx(int joyid, ref JoyInfoEx info);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetPos(int joyId, ref JOYINFO info);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetThreshold();
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetDevCaps(int joyId, ref JOYCAPS pjc, int cbjc);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetDevCapsW(int joyId, ref JOYCAPSW pjc, int cbjc);
        [DllImport(DLL_PATH)]
        public static extern MMRESULT joyGetNumDevs();

        public static void ListenJoykey(int devId, int period, Action<Keys> OnPressed, CancellationToken cancellationToken)
        {
            // The task is not returned, so ListenJoykey returns at once and the caller stops
            // polling only through the token. Passing the token to Task.Run also keeps the loop
            // from starting if the token is already cancelled.
            Task.Run(async () =>
            {
                int _size = Marshal.SizeOf(typeof(JoyInfoEx));
                var initInfo = new JoyInfoEx();
                initInfo.dwSize = _size;
                initInfo.dwFlags = JoyInfoExFlag.JOY_RETURNALL;
                // A centred hat reports 0xffff. With no buttons held and the hat centred, the
                // first reading equals this starting value, so nothing fires.
                initInfo.dwPOV = 0xffff;
                while (!cancellationToken.IsCancellationRequested)
                {
                    var info = new JoyInfoEx();
                    // joyGetPosEx needs dwSize set to the struct size. JOY_RETURNALL asks it to
                    // fill every field.
                    info.dwSize = _size;
                    info.dwFlags = JoyInfoExFlag.JOY_RETURNALL;
                    var result = joyGetPosEx(devId, ref info);
                    // A failed read leaves initInfo as it was, and the loop waits and tries again.
                    if (result == Joystick.MMRESULT.MMSYSERR_NOERROR)
                    {
                        if (!info.Equals(initInfo))
                        {
                            // The reading is kept before mapping, so a held button fires once
                            // rather than on every poll. Releasing it is also a change, but
                            // buttons 0 with hat 0xffff map to None and are not reported.
                            initInfo = info;
                            var key = JoyInfoExToKey(initInfo);
                            if (key != Keys.None)
                            {
                                OnPressed?.Invoke(key);
                            }
                        }
                    }
                    // The delay is in milliseconds and takes no token, so cancellation is noticed
                    // only after the current wait ends.
                    await Task.Delay(period);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// dwButtons is a bit mask matched only as exact values, so buttons 1 and 2 together (3)
        /// give no key from the first switch. The hat switch runs second and overrides: button 1
        /// with the hat at 9000 returns Right. Hat angles are hundredths of a degree, so diagonals
        /// such as 4500 fall through.
        /// </summary>
        public static Keys JoyInfoExToKey(JoyInfoEx info)
        {
            Keys keys = Keys.None;
            switch (info.dwButtons)
            {
                case 1:
                    keys = Keys.O;
                    break;
                case 2:
                    keys = Keys.P;
                    break;
                case 1024:
                    keys = Keys.Menu;
                    break;
            }
            switch (info.dwPOV)
            {
                case 0:
                    keys = Keys.Up;
                    break;
                case 9000:
                    keys = Keys.Right;
                    break;
                case 27000:
                    keys = Keys.Left;
                    break;
                case 18000:
                    keys = Keys.Down;
                    break;
            }
            return keys;
        }

        /// <summary>
        /// MMSYSERR_LASTERROR repeats the value 21 of MMSYSERR_MOREDATA as an alias, so converting
        /// 21 to a name may give either one.
        /// </summary>
        public enum MMRESULT
        {
            MMSYSERR_NOERROR = MMSYSERR_BASE + 0,
            MMSYSERR_ERROR = MMSYSERR_BASE + 1,
            MMSYSERR_BADDEVICEID = MMSYSERR_BASE + 2,
            MMSYSERR_NOTENABLED = MMSYSERR_BASE + 3,
            MMSYSERR_ALLOCATED = MMSYSERR_BASE + 4,
            MMSYSERR_INVALHANDLE = MMSYSERR_BASE + 5,
            MMSYSERR_NODRIVER = MMSYSERR_BASE + 6,
            MMSYSERR_NOMEM = MMSYSERR_BASE + 7,
            MMSYSERR_NOTSUPPORTED = MMSYSERR_BASE + 8,
            MMSYSERR_BADERRNUM = MMSYSERR_BASE + 9,
            MMSYSERR_INVALFLAG = MMSYSERR_BASE + 10,
            MMSYSERR_INVALPARAM = MMSYSERR_BASE + 11,
            MMSYSERR_HANDLEBUSY = MMSYSERR_BASE + 12,
            MMSYSERR_INVALIDALIAS = MMSYSERR_BASE + 13,
            MMSYSERR_BADDB = MMSYSERR_BASE + 14,
            MMSYSERR_KEYNOTFOUND = MMSYSERR_BASE + 15,
            MMSYSERR_READERROR = MMSYSERR_BASE + 16,
            MMSYSERR_WRITEERROR = MMSYSERR_BASE + 17,
            MMSYSERR_DELETEERROR = MMSYSERR_BASE + 18,
            MMSYSERR_VALNOTFOUND = MMSYSERR_BASE + 19,
            MMSYSERR_NODRIVERCB = MMSYSERR_BASE + 20,
            MMSYSERR_MOREDATA = MMSYSERR_BASE + 21,
            MMSYSERR_LASTERROR = MMSYSERR_BASE + 21, /* last error in range */
        }
    }
    public struct JOYINFO
    {
        public Int32 wXpos;
        public Int32 wYpos;
        public Int32 wZpos;
        public Int32 wButtons;
        public override string ToString()
        {
            return string.Format("x:{0},y:{1}z:,{2},Buttons:{3}",wXpos,wYpos,wZpos,wButtons);
        }
    }

    /// <summary>
    /// Fields follow the native layout in order, and Marshal.SizeOf of this struct supplies dwSize.
    /// </summary>
    public struct JoyInfoEx
    {
        public int dwSize;
        public JoyInfoExFlag dwFlags;
        public int dwXpos;
        public int dwYpos;
        public int dwZpos;
        public int dwRpos;
        public int dwUpos;
        public int dwVpos;
        public int dwButtons;
        public int dwButtonNumber;
        public int dwPOV;
        public int dwReserved1;
        public int dwReserved2;

        /// <summary>
        /// Only buttons, button count and hat are compared, so moving the axes alone never counts
        /// as a change. This is an overload taking JoyInfoEx and does not override object.Equals.
        /// </summary>
        public bool Equals(JoyInfoEx info)
        {
            if (info.dwButtonNumber != this.dwButtonNumber
                || info.dwPOV != this.dwPOV
                || info.dwButtons != this.dwButtons)
                return false;
            return true;
        }

        /// <summary>
        /// Every field, including the reserved ones, is written as a label and value, each followed
        /// by a comma.
        /// </summary>
        public override string ToString()
        {
            return string.Format("X:{0},", dwXpos) +
            string.Format("Y:{0},", dwYpos) +
            string.Format("Z:{0},", dwZpos) +
            string.Format("R:{0},", dwRpos) +
            string.Format("U:{0},", dwUpos) +
            string.Format("V:{0},", dwVpos) +
            string.Format("B:{0},", dwButtons) +
            string.Format("BN:{0},", dwButtonNumber) +
            string.Format("POV:{0},", dwPOV) +
            string.Format("R1:{0},", dwReserved1) +
            string.Format("R2:{0},", dwReserved2);
        }
    }
}

namespace BluetoothService
{
    /// <summary>
    /// Device capabilities for joyGetDevCaps and joyGetDevCapsW, which nothing calls; their fields
    /// are not laid out here.
    /// </summary>
    public struct JOYCAPS
    {
    }

    public struct JOYCAPSW
    {
    }
}
