namespace Crossing.Levels.Traffic.Attachments
{
	/// <summary>
	/// Place on a car that holds one attachment.
	/// </summary>
	public enum AttachmentSlot
	{
		Hat
	}
}
