/*
 * Drives two motors on a FishFace controller from a joystick read through the winmm joyGetPosEx
 * call. The constructor fills a 3x3 table of direction and speed pairs and opens the controller on
 * COM25. Each click on the button starts a loop that polls joystick 0, picks a table cell from the
 * X and Y bands, scales its speeds by the Z axis and sends both motor commands. The loop runs
 * until tx.Finish() returns true or no joystick answers. The controller is closed when the form
 * closes.
 */
using System;
using System.Windows.Forms;
using FishFaceTX;
using System.Runtime.InteropServices;

namespace TxExplorer
{
    public partial class MainExplorer : Form
    {
        /// <summary>
        /// rRaupe drives M1 and lRaupe drives M2; every table cell except the centre uses vSpur or
        /// rSpur as its directions.
        /// </summary>
        const Mot rRaupe = Mot.M1, lRaupe = Mot.M2;
        const Dir vSpur = Dir.Left, rSpur = Dir.Right;

        const int SpeedOff = 0;
        const int SpeedFull = 8;
        const int SpeedHalf = 6;

        [DllImport("winmm.dll")]
        private static extern uint joyGetPosEx(uint uJoyID, ref JoyInfoEx ji);

        private const uint JOYERR_NOERROR = 0;
        private const uint JoyReturnButtons = 0x80;
        private const uint JoyReturnCentered = 0x400;
        private const uint JoyReturnPOV = 0x40;
        private const uint JoyReturnR = 0x8;
        private const uint JoyReturnU = 0x10;
        private const uint JoyReturnV = 0x20;
        private const uint JoyReturnX = 0x1;
        private const uint JoyReturnY = 0x2;
        private const uint JoyReturnZ = 0x4;
        private const uint JoyReturnAll = 0xff;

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

        /// <summary>
        /// One table cell holds a direction and a speed step for each motor; cmdAction_Click scales
        /// the steps before sending them.
        /// </summary>
        private struct FahrAuftrag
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

        private FishFace tx = new FishFace();
        /// <summary>
        /// Indexed as [X band, Y band], so [1,1] is the centred stick and stops both motors.
        /// </summary>
        private FahrAuftrag[,] fa = new FahrAuftrag[3, 3];
        private JoyInfoEx ji = new JoyInfoEx();

        public MainExplorer()
        {
            InitializeComponent();

            fa[0, 0] = new FahrAuftrag(vSpur, SpeedFull, vSpur, SpeedHalf);
            fa[0, 1] = new FahrAuftrag(vSpur, SpeedHalf, rSpur, SpeedHalf);
            fa[0, 2] = new FahrAuftrag(rSpur, SpeedHalf, rSpur, SpeedFull);
            fa[1, 0] = new FahrAuftrag(vSpur, SpeedFull, vSpur, SpeedFull);
            fa[1, 1] = new FahrAuftrag(Dir.Off, SpeedOff, Dir.Off, SpeedOff);
            fa[1, 2] = new FahrAuftrag(rSpur, SpeedFull, rSpur, SpeedFull);
            fa[2, 0] = new FahrAuftrag(vSpur, SpeedHalf, vSpur, SpeedFull);
            fa[2, 1] = new FahrAuftrag(rSpur, SpeedHalf, vSpur, SpeedHalf);
            fa[2, 2] = new FahrAuftrag(rSpur, SpeedFull, rSpur, SpeedHalf);

            try
            {
                tx.OpenController("COM25");
                lblStatus.Text = "Explorer ready for Action";
            }
            catch (FishFaceException fe)
            {
                // On failure only the message is shown and the form still opens.
                lblStatus.Text = fe.Message;
            }
        }

        private void MainExplorer_FormClosed(object sender, FormClosedEventArgs e)
        {
            tx.CloseController();
        }

        private void cmdAction_Click(object sender, EventArgs e)
        {
            // 52 is the byte size of JoyInfoEx, thirteen four-byte fields, and JoyReturnAll asks
            // for every axis and the buttons.
            ji.dwSize = 52;
            ji.dwFlags = JoyReturnAll;

            lblHinweis.Text = "Beenden durch ESC-Taste";
            while (!tx.Finish())
            {
                if (joyGetPosEx(0, ref ji) != JOYERR_NOERROR)
                {
                    lblStatus.Text = "Kein Joystick da";
                    return;
                }
                else
                {
                    // Stick axes divide into three bands (0, 1, 2) used as the fa indices; an axis
                    // ends at 65535, so readings from 58000 up still give 2.
                    int x = (int)(ji.dwXpos / 29000);
                    int y = (int)(ji.dwYpos / 29000);
                    // Z runs 0 to 65535, giving f from 32 down to 1; at Z = 0 a full step sends 8
                    // * 32 + 256 = 512, and at Z = 65535 it sends 8 * 1 + 256 = 264, while Off
                    // always sends 256.
                    int f = 32 - (int)(ji.dwZpos / 2048);
                    tx.SetMotor(rRaupe, fa[x, y].rDir, fa[x, y].rSpeed * f + 256);
                    tx.SetMotor(lRaupe, fa[x, y].lDir, fa[x, y].lSpeed * f + 256);
                    // Each pass waits 123 between joystick reads.
                    tx.Pause(123);
                }
            }
            lblHinweis.Text = "Das war's";
        }
    }
}
