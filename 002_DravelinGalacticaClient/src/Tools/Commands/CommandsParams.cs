namespace Dravelin.Galactica.Client.Tools.Commands 
{
	#region CommandParamsBase

	internal abstract class CommandParamsBase 
	{
		protected CommandParamsBase() 
		{
		}
	}

	#endregion

	#region OptimizeParams

	internal class OptimizeParams : CommandParamsBase 
	{
		private int idProfile;
		private int idRepository;
		private int idVMachine;

		/// <summary>
		/// Identifiers are kept as given; no range or existence check happens here.
		/// </summary>
		public OptimizeParams(int idProfile, int idRepository, int idVMachine){
			this.idProfile = idProfile;
			this.idVMachine = idVMachine;
			this.idRepository = idRepository;
		}

		/// <summary>
		/// Read-only, so the identifiers stay fixed once the command parameters are built.
		/// </summary>
		internal int IdProfile
		{
			get{ return idProfile; }
		}

		internal int IdRepository
		{
			get{ return idRepository; }
		}

		internal int IdVMachine
		{
			get{ return idVMachine; }
		}



	}

	#endregion
}
