/*
 * An empty holder class for string helpers in the util namespace.
 */
namespace com.hp.btb.cee.util
{
	public class StringUtil
	{
	}
}
