/*
 * Game list orders: alphabetical, featured, or published date ascending or descending.
 */
namespace Tobii.GameHub.Messages
{
    public enum GameSortOrder
    {
        Alphabetical,
        Featured,
        PublishedDateAscending,
        PublishedDateDescending
    }
}
