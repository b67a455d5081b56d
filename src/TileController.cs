using UnityEngine;

/// <summary>
/// One board square: its neighbours in the four directions (null at an edge) and the building on
/// it. The BoxCollider2D on the same object takes the level-up item's taps.
/// </summary>
public class TileController : MonoBehaviour
{
    public BuildingController _building;

    private TileController[] _nearbyTile = new TileController[4];
    private SpriteRenderer _tileSprite;

    void Awake()
    {
        _tileSprite = GetComponent<SpriteRenderer>();
    }

    public void SetNearbyTile(PlayBoardController.Direction dir, TileController tile)
    {
        _nearbyTile[(int)dir] = tile;
    }

    public TileController GetNearbyTile(PlayBoardController.Direction dir)
    {
        return _nearbyTile[(int)dir];
    }

    /// <summary>
    /// Puts the building on this tile; with isImmediate it also moves there at once, otherwise the
    /// slide moves it. Null empties the tile.
    /// </summary>
    public void SetBuilding(BuildingController building, bool isImmediate = false)
    {
        _building = building;
        if (building != null)
        {
            building._tile = this;
            if (isImmediate)
            {
                building.transform.localPosition = transform.localPosition;
            }
        }
    }

    public BuildingController GetBuilding()
    {
        return _building;
    }

    public void SetAgeIndex(int ageIndex)
    {
        GetComponent<SpriteRendererChangeController>().SetSprite(ageIndex);
    }

    public void SetTileColor(Color color)
    {
        _tileSprite.color = color;
    }
}
