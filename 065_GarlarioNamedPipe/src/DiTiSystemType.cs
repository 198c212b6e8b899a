namespace Garlario.NamedPipe
{
	/// <summary>
	/// Different possibilities for a DiTi system.
	/// </summary>
	public enum DiTiSystemType
	{
		/// <summary>
		/// No DiTi system available
		/// </summary>
		None = 0,

		/// <summary>
		/// Standard DiTi system (MCA or LiHa)
		/// </summary>
		StandardDiTi = 8388608, //0x800000

		/// <summary>
		/// TemoPipetting
		/// </summary>
		TeMoDiTi = 32768, //0x8000
		
		/// <summary>
		/// MCA pipetting arm
		/// </summary>
		MCADiTi = 2097152, //0x200000
	}

}
