namespace Garlario.NamedPipe
{
	/// <summary>
	/// Lamp modes
	/// </summary>
	public enum LampState
	{
		/// <summary> Lamp is off </summary>
		Off = 0,
		/// <summary> Lamp is red flashing </summary>
		RedFlashing = 1,
		/// <summary> Lamp is green </summary>
		Green = 2,
		/// <summary> Lamp is green flashing</summary>
		GreenFlashing = 3,
	}

}
