namespace LannoTo.Services
{
	/// <summary>
	/// The game service the activity set up: Google's, else Amazon's; null when neither was
	/// initialized.
	/// </summary>
	public static class GamerServices
	{
		public static IGamerServices Instance
		{
			get { return GoogleGamerServices.Instance != null ? (IGamerServices)GoogleGamerServices.Instance : AmazonGamerServices.Instance; }
		}
	}
}
