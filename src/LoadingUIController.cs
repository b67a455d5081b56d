using UnityEngine;
using UnityEngine.UI;

public class LoadingUIController : MonoBehaviour
{
	public static LoadingUIController _sharedInstance = null;       //!< 싱글톤 인스턴스


	/**
	 * @brief   싱글톤 인스턴스 초기화
	 * @remarks 싱클톤 인스턴스를 스크립트 컴포넌트로 초기화
	 */
	void Awake()
	{
		_sharedInstance = this.gameObject.GetComponent<LoadingUIController>();
	}

	/**
	 * @brief   스크립트 컴포넌트 파괴시 호출되는 콜백
	 * @remarks 해당 스크립트의 싱글톤 인스턴스 null로 초기화 
	 */
	void OnDestroy()
	{
		_sharedInstance = null;
	}

	#region UI 이벤트
	/**
	 * @brief 로딩 UI On/Off
	 * @param isOn Flag 값 (true/false)
	 */
	public void SetOnOffLoadingUI(bool isOn)
	{
		if (isOn) {
			this.gameObject.SetActive(true);
			// Hiding parks the overlay 5000 units up and showing recentres it, so position and
			// active state always change together.
			this.gameObject.transform.localPosition = Vector3.zero;
			AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
		} else {
			this.gameObject.SetActive(false);
			this.gameObject.transform.localPosition = new Vector3(0, 5000, 0);
			AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
		}
	}

	/// <summary>
	/// Pressing back while the overlay is up only re-registers this handler, so back does nothing
	/// until the overlay is hidden.
	/// </summary>
	void BackButtonEvent()
	{
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}
	#endregion


}
