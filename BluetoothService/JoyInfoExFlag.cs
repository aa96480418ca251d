namespace BluetoothService {
    /// <summary>
    /// Backed by uint so a combined mask fits the joyGetPosEx dwFlags field.
    /// </summary>
    public enum JoyInfoExFlag : uint {
        JOY_RETURNX = 0x00000001,     /* x value */
        JOY_RETURNY = 0x00000002,     /* y value */
        JOY_RETURNZ = 0x00000004,     /* z value */
        JOY_RETURNR = 0x00000008,     /* rudder/4th axis position */
        JOY_RETURNU = 0x00000010,     /* 5th axis position */
        JOY_RETURNV = 0x00000020,     /* 6th axis position */
        JOY_RETURNPOV = 0x00000040,     /* POV position */
        JOY_RETURNBUTTONS = 0x00000080,   /* button states */
        JOY_RETURNRAWDATA = 0x00000100,     /* raw axis values */
        JOY_RETURNPOVCTS = 0x00000200,     /* POV centered if output switch is off */
        JOY_RETURNCENTERED = 0x00000400,     /* joystick is centered */
        JOY_USEDEADZONE = 0x00000800,   /* apply deadzone compensation */
        /// <summary>
        /// Combines the first eight flags, giving 0xFF; raw data, centering and deadzone flags are
        /// excluded and must be added separately.
        /// </summary>
        JOY_RETURNALL = (JOY_RETURNX | JOY_RETURNY | JOY_RETURNZ | JOY_RETURNR | JOY_RETURNU | JOY_RETURNV | JOY_RETURNPOV | JOY_RETURNBUTTONS),
        /* joyGetPosEx dwFlags equates */
    }
}
