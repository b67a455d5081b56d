/*
 * Renders one board building: picks the sprite for its age, level and theme, and toggles wonder,
 * blackhole and pyramid effects. Sprites are found per age under BuildingAnchor, and only the
 * current age's sprite is changed.
 */
using UnityEngine;

[System.Serializable]
public class BuildingController : MonoBehaviour {
	SpriteRenderer[] _buildingSprite;

	int _ageIndex;
	public int _level;
	public bool _isMerged = false;
	public TileController _tile;
	public TileController _targetTile;

	ParticleSystem _wonderEffect;

	bool _isBlackhole = false;
	bool _isPyramid = false;
	PlaySceneManager.Theme _theme;

	private void Awake()
	{
		_buildingSprite = new SpriteRenderer[Constants._ageCount];
		for (int i = 0; i < _buildingSprite.Length; i++)
		{
			_buildingSprite[i] = transform.Find("BuildingAnchor/Age" + i + "_Building").GetComponent<SpriteRenderer>();
		}

		_wonderEffect = transform.Find ("BuildingAnchor/WonderEffect").GetComponent<ParticleSystem> ();
	}

	public void SetLevelImmediate(int level)
	{
		_level = level;
		// Level 0 hides the building. SetAge must come first, since only the sprite for _ageIndex
		// is touched.
		if (level == 0)
		{
			_buildingSprite[_ageIndex].enabled = false;
		}
		else
		{
			_buildingSprite [_ageIndex].enabled = true;
            // Sprite index = level - 1 + theme × buildings per age; for example, level 3, theme 1
            // and 10 buildings gives 12.
            _buildingSprite[_ageIndex].GetComponent<SpriteRendererChangeController>().SetSprite(level - 1 + (int)_theme * Constants._ageBuildingCount[_ageIndex]);
        }
	}
	public void SetOnOffWonderEffect(bool isOn)
	{
		if (isOn) {
			if (!_wonderEffect.isPlaying) {
				_wonderEffect.Play ();
			}
		} else {
			_wonderEffect.Clear ();
			_wonderEffect.Stop ();
		}
	}

	public void SetOnOffBlackhole(bool isOn)
	{
		if (isOn)
		{
			// The flag keeps the effect from spawning twice, and switching it off destroys the
			// child named "Blackhole".
			if (_isBlackhole == false)
			{
				EffectManager._sharedInstance.PlayBlackhole(this);
				_isBlackhole = true;
			}
		}
		else
		{
			if (_isBlackhole)
			{
				Transform bhParent = transform.Find("Blackhole");
				Destroy(bhParent.gameObject);
				_isBlackhole = false;
			}
		}
	}

	public void SetOnOffPyramidEffect(bool isOn)
	{
		if (isOn)
		{
			// Same guard as the blackhole: switching it off removes the child named "Pyramid".
			if (_isPyramid == false)
			{
				EffectManager._sharedInstance.PlayPyramid(this);
				_isPyramid = true;
			}
		}
		else
		{
			if (_isPyramid)
			{
				Transform pyramid = transform.Find("Pyramid");
				Destroy(pyramid.gameObject);
				_isPyramid = false;
			}
		}
	}

	public Transform CheckPyramid()
	{
		return transform.Find("Pyramid");
	}

	public void SetBuildingColor(Color buildingColor)
	{
		_buildingSprite[_ageIndex].color = buildingColor;
	}

	public void SetAge(int ageIndex)
	{
		_ageIndex = ageIndex;
	}

	public void SetTheme(PlaySceneManager.Theme theme)
	{
		_theme = theme;
	}

	public void SetLevel(int level)
	{
		// Stores the level without redrawing; ApplyLevel renders it later.
		_level = level;
	}

	public void ApplyLevel()
	{
		SetLevelImmediate(_level);
	}

	public void SetIsMerged(bool isMerge)
	{
		_isMerged = isMerge;
	}

	public bool GetIsMerged()
	{
		return _isMerged;
	}

	public int GetLevel()
	{
		return _level;
	}
}
