using System;
using Microsoft.VisualBasic;


namespace RadarTurm
{
	//A code-file used in a Console Application project always needs a starting point. 
	//The Main method in a Console Application code-file identifies the starting point
	internal static class RadarTurm
	{
		// Hochladen : Motor 1, Lage 1 = liegend
		//
		//Geschwindigkeit-> Schritt-für-Schritt Fahren ( SchrittWeite = 10 steps ) um Eingang zu wechseln
		// 				    dabei Abstand messen
		//
		//WICHTIG : Unbedingt das Programm nur im Debug ausführen !
		//			Der Motor schaltet ab, nachdem der CloseController() Befehl im Programmablauf
		//			aufgerufen wird
		//

		// Globale Werte
		private const int SchrittWeite = 10;
		
		// bei dieser Konfiguration mit einer Anzahl von 16 Blinks Taktschwelle wird ein Gegenstand
		// in einem Abstand von 48 cm erreicht
		private const int DistLimit = 16;

		private static FishFaceTX.FishFace tx = new FishFaceTX.FishFace();

		[STAThread]
		public static void Main()
		{
			tx.OpenController("COM4");
			Console.WriteLine("gestartet");

			// Turn in direction Left until input 1 trips, then stop, so that Pos 0 begins at that
			// point.
			tx.SetMotor(FishFaceTX.Mot.M1, FishFaceTX.Dir.Left);
			tx.WaitForInput(FishFaceTX.Unv.I1);
			tx.SetMotor(FishFaceTX.Mot.M1, FishFaceTX.Dir.Off);
			
			// Hochfahren
			while (!tx.Finish())
			{
				// Pos runs 0, 10, …, 100, so the bound 101 only needs to exceed 100. Each sweep
				// gives 11 readings, and the ends 100 and 0 are each read twice when the direction
				// turns.
				for (int Pos = 0; Pos <= 101; Pos += SchrittWeite)
				{
					Distance(FishFaceTX.Dir.Right, Pos);
				}
				for (int Pos = 100; Pos >= 0; Pos -= SchrittWeite)
				{
					Distance(FishFaceTX.Dir.Left, Pos);
				}
			}
			
			tx.CloseController();
			
			Console.WriteLine("FINIS");
			Console.ReadLine();
		}

		/// <summary>
		/// The reading is taken before the step, so Pos is the position the sensor measured from.
		/// The motor then moves SchrittWeite steps and this method waits until it stops.
		/// </summary>
		public static void Distance(FishFaceTX.Dir Turn, int Pos)
		{
			// Distniveau
			int Dist = tx.GetDistance(FishFaceTX.Unv.FFT_COUNTER0);
			
			//Messung
			if (Dist < DistLimit)
			{
				tx.SetLamp(FishFaceTX.Out.O2, FishFaceTX.Dir.Left);
			}
			else
			{
				tx.SetLamp(FishFaceTX.Out.O2, FishFaceTX.Dir.Off);
			}
			Console.WriteLine("Position : {0:000} Radarwert : {1:0000}", Pos, Dist);
			
			tx.StartRobMotor(FishFaceTX.Mot.M1, Turn, 512, SchrittWeite);
			tx.WaitForMotor(FishFaceTX.Mot.M1);
		}
	}
}
