/*
 * Declares an enum whose only member is None.
 */
namespace RenneVo.Tools
{
	public enum DuplicateState
	{
		None
	}
}
