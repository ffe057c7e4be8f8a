/*
 * Reads joystick 0 through the Windows multimedia joystick API and steers two track motors on a
 * FishFace controller from it. Main fills a lookup table of drive orders indexed by stick X and Y,
 * opens the controller, runs the polling loop in Action and closes the controller afterwards. Each
 * pass turns X and Y into a table cell and Z into a speed multiplier, sets both motors, then
 * pauses.
 */
using System;
using System.Runtime.InteropServices;
using FishFaceTX;

namespace TxExplorerJoyVB
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule]
    internal sealed class TxExplorerJoyVB
    {
        const Mot mRechteRaupe = Mot.M1;
        const Mot mLinkeRaupe = Mot.M2;
        const Dir dVor = Dir.Left;
        const Dir dRuck = Dir.Right;
        const int SpeedOff = 0;
        const int SpeedFull = 8;
        const int SpeedHalf = 6;

        const uint JOYERR_NOERROR = 0;

        /// <summary>
        /// Passed by reference to joyGetPosEx, so field order and count must match the native
        /// JOYINFOEX layout.
        /// </summary>
        struct JoyInfoEx
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwXpos;
            public uint dwYpos;
            public uint dwZpos;
            public uint dwRpos;      // unnötig
            public uint dwUpos;      // unnötig
            public uint dwVpos;      // unnötig
            public uint dwButtons;   // unnötig
            public uint dwButtonNumber; // unnötig
            public uint dwPOV;       // unnötig
            public uint dwReserved1; // unnötig
            public uint dwReserved2; // unnötig
        };

        const uint JoyReturnButtons = 0x000080;
        const uint JoyReturnCentered = 0x000400;
        const uint JoyReturnPOV = 0x000040;
        const uint JoyReturnR = 0x000008;
        const uint JoyReturnU = 0x000010;
        const uint JoyReturnV = 0x000020;
        const uint JoyReturnX = 0x000001;
        const uint JoyReturnY = 0x000002;
        const uint JoyReturnZ = 0x000004;
        const uint JoyReturnAll = 0x0000EF; // xyzrV + Buttons + POV


        [DllImport("winmm.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
        static extern uint joyGetPosEx(uint uJoyID, ref JoyInfoEx ji);

        static FishFace tx = new FishFace();
        /// <summary>
        /// Direction and base speed for each track; the speed is scaled by the Z value in Action
        /// before it reaches SetMotor.
        /// </summary>
        public struct FahrAuftrag
        {
            public Dir rDir;
            public int rSpeed;
            public Dir lDir;
            public int lSpeed;

            public FahrAuftrag(Dir rD, int rS, Dir lD, int lS)
            {
                rDir = rD;
                rSpeed = rS;
                lDir = lD;
                lSpeed = lS;
            }
        }

        static FahrAuftrag[,] fa = new FahrAuftrag[4, 4];
        static JoyInfoEx ji = new JoyInfoEx();

        public static void Main()
        {
            // Indexed [x, y]; the centre [1, 1] stops both tracks.
            fa[0, 0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedHalf);
            fa[0, 1] = new FahrAuftrag(dVor, SpeedHalf, dRuck, SpeedHalf);
            fa[0, 2] = new FahrAuftrag(dRuck, SpeedHalf, dRuck, SpeedFull);
            fa[1, 0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedFull);
            fa[1, 1] = new FahrAuftrag(Dir.Off, SpeedOff, Dir.Off, SpeedOff);
            fa[1, 2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedFull);
            fa[2, 0] = new FahrAuftrag(dVor, SpeedHalf, dVor, SpeedFull);
            fa[2, 1] = new FahrAuftrag(dRuck, SpeedHalf, dVor, SpeedHalf);
            fa[2, 2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedHalf);
            // Opened before the loop and closed once Action returns, whichever of its two exits
            // ends the loop.
            tx.OpenController("COM25");
            Action();
            tx.CloseController();
        }

        public static void Action()
        {
            // joyGetPosEx needs dwSize set to the structure size, and dwFlags chooses which fields
            // it fills.
            ji.dwSize = (uint)Marshal.SizeOf(typeof(JoyInfoEx));
            ji.dwFlags = JoyReturnAll;

            while (true)
            {
                // Any non-zero result, such as no joystick on ID 0, ends the loop after the
                // message.
                if (joyGetPosEx(0, ref ji) != JOYERR_NOERROR)
                {
                    Console.Write("Kein JoyStick da");
                    break;
                }

                // Dividing by 29000 and rounding gives the table index, e.g. 0 gives 0, 32767
                // gives 1.13 → 1, 60000 gives 2.07 → 2.
                int x = (int)Math.Round(ji.dwXpos / 29000.0);
                int y = (int)Math.Round(ji.dwYpos / 29000.0);
                // Z = 0 gives 32 and Z = 32768 gives 16, so with SpeedFull the value sent is 8 *
                // 16 + 256 = 384.
                int z = (int)Math.Round(32.0 - ji.dwZpos / 2048.0);
                tx.SetMotor(mRechteRaupe, fa[x, y].rDir, fa[x, y].rSpeed * z + 256);
                tx.SetMotor(mLinkeRaupe, fa[x, y].lDir, fa[x, y].lSpeed * z + 256);
                tx.Pause(123);
                // Finish is checked only after the pause, so each pass finishes before the loop
                // can stop.
                if (tx.Finish()) break;
            }
        }
    }
}
