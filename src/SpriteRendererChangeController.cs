using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swaps the SpriteRenderer's sprite for one of a list set up in the scene.
/// </summary>
public class SpriteRendererChangeController : MonoBehaviour
{
    [SerializeField]
    List<Sprite> _spriteList = new List<Sprite>();

    public void SetSprite(int index)
    {
        GetComponent<SpriteRenderer>().sprite = _spriteList[index];
    }
}
