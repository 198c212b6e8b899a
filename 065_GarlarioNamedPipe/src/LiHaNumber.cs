namespace Garlario.NamedPipe
{
	/// <summary>
	/// Possible LiHas
	/// </summary>
	public enum LiHaNumber
	{
		/// <summary>
		/// First LiHa
		/// </summary>
		LiHa1,
		/// <summary>
		/// Second LiHa
		/// </summary>
		LiHa2,
	}

}
