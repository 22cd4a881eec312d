/*
 * Interface for anything that can show a page selected by an integer index.
 */
namespace UnityEngine.UI
{
	public interface IPage
	{
		void ShowPage(int index);
	}
}
