/*
 * Moves a tappable Santa button across the screen once per PlaySantaAction and ends each run
 * through EndSantaAction, which hides it and asks PlaySceneManager to start the next cool-down. A
 * tap adds one to a randomly chosen item count, saves, and updates the HUD and the get-item popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Santa crosses the screen for a few seconds; a tap gives one random item. Either way the next
/// cool-down starts.
/// </summary>
public class SantaController : MonoBehaviour
{
    public static SantaController _sharedInstance;

    private const float _santaTime = 8f;

    private RectTransform _santaTransform;

    void Awake()
    {
        _sharedInstance = GetComponent<SantaController>();

        _santaTransform = GetComponent<RectTransform>();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/button");

            // Random.Range with ints excludes the upper bound, so 0, 1 or 2 maps onto Undo,
            // LevelUp or Clear with equal chance.
            PlaySceneUIController.ItemType itemType = (PlaySceneUIController.ItemType)Random.Range(0, 3);
            int count;
            if (itemType == PlaySceneUIController.ItemType.Undo)
                count = ++GameDataManager.GetSharedInstance()._playerStat._rewindItemCount;
            else if (itemType == PlaySceneUIController.ItemType.LevelUp)
                count = ++GameDataManager.GetSharedInstance()._playerStat._levelUpItemCount;
            else
                count = ++GameDataManager.GetSharedInstance()._playerStat._clearItemCount;
            GameDataManager.GetSharedInstance().SaveData(false);

            PlaySceneUIController._sharedInstance.SetItemCount(itemType, count);
            GetItemUIController._sharedInstance.SetOnUI(itemType, 1);
            EndSantaAction();
        });

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

    public void PlaySantaAction()
    {
        gameObject.SetActive(true);
        StartCoroutine(SantaActionCoroutine());
    }

    private IEnumerator SantaActionCoroutine()
    {
        float time = 0f;
        while (time < _santaTime)
        {
            // x runs from 700 down to -700 at a y of -200, right to left: at 4 s of the 8 it is at
            // 0.
            _santaTransform.anchoredPosition = new Vector2(700f - 1400f * time / _santaTime, -200f);
            time += Time.deltaTime;
            yield return null;
        }

        EndSantaAction();
    }

    private void EndSantaAction()
    {
        // Deactivating the object also stops SantaActionCoroutine, so after a tap the timer can't
        // reach EndSantaAction a second time.
        gameObject.SetActive(false);
        PlaySceneManager._sharedInstance.StartSantaCoolTime();
    }
}
