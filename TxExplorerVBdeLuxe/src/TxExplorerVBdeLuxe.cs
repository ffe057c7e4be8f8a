/*
 * Drives a two-track vehicle through a FishFace controller from a joystick. Main fills a table of
 * drive orders, opens the controller on COM25, starts a blink thread and runs Action until Finish
 * reports true or the joystick read fails, then closes the controller. Action maps stick X and Y
 * to a table cell and the Z axis to a speed factor, toggles the shared Blinken flag on button 2
 * and switches the lamps by a light reading. executeBlinken reads Blinken and flashes the blue
 * lamp, so both loops share the one tx instance.
 */
using FishFaceTX;
using Microsoft.VisualBasic;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TxExplorerVBdeLuxe
{
    static class TxExplorerVBdeLuxe
    {
        private static Thread blinkThread;

        /// <summary>
        /// Direction and speed level for the right and left track motors; Action scales the level
        /// by the Z-axis factor before sending it.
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

        /// <summary>
        /// Field order follows the Win32 JOYINFOEX layout, since joyGetPosEx fills it by reference.
        /// </summary>
        private struct JoyInfoEx
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwXpos;
            public uint dwYpos;
            public uint dwZpos;
            public uint dwRpos;
            public uint dwUpos;
            public uint dwVpos;
            public uint dwButtons;
            public uint dwButtonNumber;
            public uint dwPOV;
            public uint dwReserved1;
            public uint dwReserved2;
        }

        private const Mot mRechteRaupe = Mot.M1;
        private const Mot mLinkeRaupe = Mot.M2;
        private const Dir dVor = Dir.Left;
        private const Dir dRuck = Dir.Right;
        private const int SpeedOff = 0;
        private const int SpeedFull = 8;
        private const int SpeedHalf = 6;
        private const Unv uPhotoW = Unv.I1;
        private const Out oBlauL = Out.O5;
        private const Out oLampen = Out.O7;
        private const int LampenAn = 555;
        private const int LampenAus = 500;

        private static FishFace tx = new FishFace();
        /// <summary>
        /// Indexed [x, y] by rounded stick position; for axis values up to 65535 Action only
        /// computes indices 0 to 2.
        /// </summary>
        private static FahrAuftrag[,] fa = new FahrAuftrag[4, 4];
        private static JoyInfoEx ji = new JoyInfoEx();
        /// <summary>
        /// Written by Action on the main thread and read by executeBlinken on the blink thread.
        /// </summary>
        private static bool Blinken = false;

        // http://msdn.microsoft.com/library/en-us/feedback/default.asp?URL=/library/en-us/joystk/htm/_win32_joyinfoex.asp

        [DllImport("winmm.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern uint joyGetPosEx(uint uJoyID, ref JoyInfoEx ji);
        private const uint JOYERR_NOERROR = 0;
        private const uint JoyReturnButtons = 0x0080;
        private const uint JoyReturnCentered = 0x0400;
        private const uint JoyReturnPOV = 0x0040;
        private const uint JoyReturnR = 0x0008;
        private const uint JoyReturnU = 0x0010;
        private const uint JoyReturnV = 0x0020;
        private const uint JoyReturnX = 0x0001;
        private const uint JoyReturnY = 0x0002;
        private const uint JoyReturnZ = 0x0004;
        /// <summary>
        /// Requests all axes, POV and buttons; JoyReturnCentered is not included.
        /// </summary>
        private const uint JoyReturnAll = JoyReturnX | JoyReturnY | JoyReturnZ | JoyReturnR
            | JoyReturnU | JoyReturnV | JoyReturnPOV | JoyReturnButtons;

        public static void Main()
        {
            // Cell [1,1] stops both motors, [1,0] and [1,2] run both tracks one way at full speed,
            // [0,1] and [2,1] run them in opposite directions at half speed, and the corners mix
            // full and half speed.
            fa[0, 0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedHalf);
            fa[0, 1] = new FahrAuftrag(dVor, SpeedHalf, dRuck, SpeedHalf);
            fa[0, 2] = new FahrAuftrag(dRuck, SpeedHalf, dRuck, SpeedFull);
            fa[1, 0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedFull);
            fa[1, 1] = new FahrAuftrag(Dir.Off, SpeedOff, Dir.Off, SpeedOff);
            fa[1, 2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedFull);
            fa[2, 0] = new FahrAuftrag(dVor, SpeedHalf, dVor, SpeedFull);
            fa[2, 1] = new FahrAuftrag(dRuck, SpeedHalf, dVor, SpeedHalf);
            fa[2, 2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedHalf);
            // joyGetPosEx needs dwSize and dwFlags set before the first call.
            ji.dwSize = (uint)Marshal.SizeOf(typeof(JoyInfoEx));
            ji.dwFlags = JoyReturnAll;
            // Opened before the blink thread starts, since both that thread and Action call tx.
            tx.OpenController("COM25");
            // Background thread, so that the program ends with Action.
            blinkThread = new Thread(executeBlinken);
            blinkThread.IsBackground = true;
            blinkThread.Start();
            // Blocks until Action's loop ends, so CloseController runs after a Finish or a
            // joystick error.
            Action();
            tx.CloseController();
        }

        public static void Action()
        {
            do
            {
                // A failed read breaks the loop, so Main closes the controller at once.
                if (joyGetPosEx(0, ref ji) != JOYERR_NOERROR)
                {
                    Console.Write("Kein JoyStick da");
                    break;
                }
                // X of 0 gives 0, 32767 gives round(1.13)=1 and 65535 gives round(2.26)=2; Y works
                // the same way.
                int x = (int)Math.Round(ji.dwXpos / 29000.0);
                int y = (int)Math.Round(ji.dwYpos / 29000.0);
                // Z of 0 gives 32 and 65535 gives round(0.0002)=0, so z falls as Z rises.
                int z = (int)Math.Round(32 - ji.dwZpos / 2048.0); // 2 ^ 16 / 32 == 2048

                // Speed is level*z+256: SpeedFull 8 with z 32 gives 512, while z 0 or the stop
                // cell gives 256.
                tx.SetMotor(mRechteRaupe, fa[x, y].rDir, fa[x, y].rSpeed * z + 256);
                tx.SetMotor(mLinkeRaupe, fa[x, y].lDir, fa[x, y].lSpeed * z + 256);
                if ((ji.dwButtons & 2) > 0)
                {
                    // This polls every 55 ms until button 2 is released, so one press toggles
                    // Blinken only once.
                    do
                    {
                        tx.Pause(55);
                        joyGetPosEx(0, ref ji);
                    } while ((ji.dwButtons & 2) > 0);
                    Blinken = !Blinken;
                }
                // Two thresholds give hysteresis: above 555 the lamps go on, below 500 they go
                // off, and between them they keep their state, so a reading near one limit does
                // not flicker.
                int Licht = tx.GetAnalog(uPhotoW);
                if (Licht > LampenAn)
                    tx.SetLamp(oLampen, Dir.Left);
                else if (Licht < LampenAus)
                    tx.SetLamp(oLampen, Dir.Off);

                // Sets the poll period to about 123 ms plus the time of the calls above.
                tx.Pause(123);
            } while (!tx.Finish());
        }

        /// <summary>
        /// Each pass takes 777 ms while blinking (444 on, 333 off) and 333 ms otherwise, so a
        /// change of Blinken shows within one pass.
        /// </summary>
        public static void executeBlinken()
        {
            while (!tx.Finish())
            {
                if (Blinken)
                {
                    tx.SetLamp(oBlauL, Dir.Left);
                    Thread.Sleep(444);
                    tx.SetLamp(oBlauL, Dir.Off);
                    Thread.Sleep(333);
                }
                else
                {
                    tx.SetLamp(oBlauL, Dir.Off);
                    Thread.Sleep(333);
                }
            }
        }
    }
}
