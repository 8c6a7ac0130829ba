namespace Talrora
{
	/// <summary>
	/// Layers after ClientDefine.Layer (CameraMenu 8, CameraGame 9, MapBG 10).
	/// </summary>
	public enum TalroraLayer
	{
		FlowerObject = 11,
	}
}
