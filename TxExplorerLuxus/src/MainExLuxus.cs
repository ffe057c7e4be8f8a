/*
 * Drives a two-track robot from a joystick through a FishFace TX controller. The constructor fills
 * a 3×3 table of track commands, one per joystick zone, and opens the controller. The Action
 * button then runs a polling loop until tx.Finish() returns true: it reads the joystick, sets both
 * motors from the table scaled by the throttle, toggles a blinking blue lamp on button 2, and
 * switches lamps from a light sensor. A timer does the blinking, and closing the form stops it
 * before closing the controller.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FishFaceTX;

namespace TxExplorerLuxus
{
  public partial class MainExLuxus : Form
  {
    const Mot mRechteRaupe = Mot.M1;
    const Mot mLinkeRaupe = Mot.M2;
    const Dir dVor = Dir.Left;
    const Dir dRuck = Dir.Right;

    const int SpeedOff = 0, SpeedFull = 8, SpeedHalf = 6;

    FishFace tx = new FishFace();
    /// <summary>
    /// Indexed [x zone, y zone], each 0 to 2; [1,1] is the centre and stops both tracks.
    /// </summary>
    FahrAuftrag[,] fa = new FahrAuftrag[3, 3];

    const Unv uPhotoW = Unv.I1;
    const Out oBlauL = Out.O5, oLampen = Out.O7;
    /// <summary>
    /// Hysteresis: lamps go on above 555 and off below 500; values in between keep the current
    /// state.
    /// </summary>
    const int LampenAn = 555, LampenAus = 500;
    bool BlauAn = false;

    public MainExLuxus()
    {
      InitializeComponent();

      fa[0,0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedHalf);
      fa[0,1] = new FahrAuftrag(dVor, SpeedHalf, dRuck, SpeedHalf);
      fa[0,2] = new FahrAuftrag(dRuck, SpeedHalf, dRuck, SpeedFull);
      fa[1,0] = new FahrAuftrag(dVor, SpeedFull, dVor, SpeedFull);
      fa[1,1] = new FahrAuftrag(Dir.Off, SpeedOff, Dir.Off, SpeedOff);
      fa[1,2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedFull);
      fa[2,0] = new FahrAuftrag(dVor, SpeedHalf, dVor, SpeedFull);
      fa[2,1] = new FahrAuftrag(dRuck, SpeedHalf, dVor, SpeedHalf);
      fa[2,2] = new FahrAuftrag(dRuck, SpeedFull, dRuck, SpeedHalf);
      try
      {
        tx.OpenController("COM25");
        lblStatus.Text = "Explorer ready for Action";
      }
      catch (FishFaceException e)
      {
        lblStatus.Text = e.Message;
      }
    }

    private void MainExLuxus_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Stopping the timer first keeps a later tick from calling SetLamp after the controller is
      // closed.
      tmrBlau.Enabled = false;
      tx.CloseController();
    }

    /// <summary>
    /// Direction and speed factor for the right and left track.
    /// </summary>
    struct FahrAuftrag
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

    [DllImport("winmm.dll")]
    private static extern uint joyGetPosEx(uint uJoyID, ref JoyInfoEx ji);
    private JoyInfoEx ji = new JoyInfoEx();

    const uint JOYERR_NOERROR = 0;
    const uint JoyReturnButtons = 0x00000080; 
    const uint JoyReturnCentered = 0x00000400; 
    const uint JoyReturnPOV = 0x00000040; 
    const uint JoyReturnR = 0x00000008; 
    const uint JoyReturnU = 0x00000010; 
    const uint JoyReturnV = 0x00000020; 
    const uint JoyReturnX = 0x00000001; 
    const uint JoyReturnY = 0x00000002; 
    const uint JoyReturnZ = 0x00000004; 
    const uint JoyReturnAll = 255;       

    struct JoyInfoEx 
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

    private void cmdAction_Click(object sender, System.EventArgs e)
    {
      // joyGetPosEx needs dwSize set to the struct size, and dwFlags 255 asks for all fields.
      ji.dwSize= (uint) Marshal.SizeOf(ji);
      ji.dwFlags = JoyReturnAll;
      lblHinweis.Text = "Beenden durch ESC-Taste";
      while(!tx.Finish())
      {
        if (joyGetPosEx(0, ref ji) != JOYERR_NOERROR)
        {
          lblStatus.Text = "Kein Joystick da";
          return;
        }
        // For an axis reading of 32767, 32767 / 29000 = 1, the middle zone; 65535 gives 2.
        int xIndex = (int) (ji.dwXpos / 29000);
        int yIndex = (int) (ji.dwYpos / 29000);
        // Throttle Z 0 gives |0 − 32| = 32, Z 32768 gives |16 − 32| = 0, and Z 65535 gives |31 −
        // 32| = 1.
        int speed = System.Math.Abs((int)(ji.dwZpos / 2048) - 32);
        // Full speed at full throttle: 8 × 32 + 256 = 512.
        tx.SetMotor(mRechteRaupe, fa[xIndex,yIndex].rDir,
                                 fa[xIndex,yIndex].rSpeed * speed + 256);
        tx.SetMotor(mLinkeRaupe , fa[xIndex,yIndex].lDir,
                                 fa[xIndex,yIndex].lSpeed * speed + 256);
        // Waits for button 2 to be released, polling every 55 ms, so one press toggles the
        // blinking only once.
        if ((ji.dwButtons & 2) != 0)
        { 
          do
          {
            tx.Pause(55);
            joyGetPosEx(0, ref ji);
          } while ((ji.dwButtons & 2) != 0);
          if (tmrBlau.Enabled)
          {
            tmrBlau.Enabled  = false;
            // The timer may have left the lamp lit, so it is switched off explicitly.
            tx.SetLamp(oBlauL, Dir.Off);
          }
          else
            tmrBlau.Enabled  = true;
        }
        int analogVal = tx.GetAnalog(uPhotoW);
        lblHell.Text = "Helligkeitswert : " + analogVal.ToString();
        if (analogVal > LampenAn)
          tx.SetLamp(oLampen, Dir.Left);
        else if (analogVal < LampenAus)
          tx.SetLamp(oLampen, Dir.Off);
        tx.Pause(123);
      }
      lblHinweis.Text = "Das war's";
    }

    private void tmrBlau_Tick(object sender, System.EventArgs e)
    {
      // Flips the blue lamp on each 444 ms tick.
      BlauAn = !BlauAn;
      if (BlauAn)
        tx.SetLamp(oBlauL, Dir.Left);
      else
        tx.SetLamp(oBlauL, Dir.Off);
    }
  }
}
