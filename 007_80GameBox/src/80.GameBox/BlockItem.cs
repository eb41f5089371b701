/*
 * An empty class with only a parameterless constructor; it holds no state.
 */
namespace BlockItem
{
    public class BlockItem
    {
        public BlockItem()
        {
        }
    }
}
