/*
 * Defines two glow modes, Selective and Fullscreen, as an enumeration.
 */
namespace MK.Glow
{
	public enum GlowType
	{
		Selective,
		Fullscreen
	}
}
