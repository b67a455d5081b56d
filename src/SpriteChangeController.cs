using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the Image's sprite for one of a list set up in the scene.
/// </summary>
public class SpriteChangeController : MonoBehaviour
{
    [SerializeField]
    List<Sprite> _spriteList = new List<Sprite>();

    public void SetSprite(int index, bool isNativeSize = false)
    {
        Image image = GetComponent<Image>();
        image.sprite = _spriteList[index];
        if (isNativeSize)
        {
            image.SetNativeSize();
        }
    }
}
