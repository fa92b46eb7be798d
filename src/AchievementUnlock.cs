/*
 * Shows the pop-up for a newly unlocked achievement: UnlockAchievemnt sets the name, fires the
 * animator trigger and plays a sound, while Start adjusts some children once by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlock : MonoBehaviour 
{
	[Header("Animator")]
	public Animator controller;

	[Header("UI Hookup")]
	public Text achievementNameText;
	public Text rewardText;

	public void UnlockAchievemnt(Achievement _ach)
	{
		achievementNameText.text = _ach.DisplayString;
		controller.SetTrigger("AchivUnlocked");
		AudioController.Play("UI_Achieve");
	}
	
	void Start (){
		

		// The array includes this transform itself and skips inactive children by default, so
		// which object sits at index 14 depends on the hierarchy and on which children are active.
		Transform[] objlist = this.transform.GetComponentsInChildren<Transform>();
		for(int i=0;i<objlist.Length;i++){
		Debug.Log("解锁成就弹窗="+objlist[i].name+"=i="+i);
			if(objlist[i].name=="Panel_Coins"||objlist[i].name=="GameCenterButton"){
				objlist[i].gameObject.SetActive(true);
			}
			if(objlist[i].name=="Image_PlusCoins"){
				objlist[i].gameObject.SetActive(false);
			}
		}
		Debug.Log("成就文本=i=14"+objlist[14].GetComponent<Text>().text);
		objlist[14].GetComponent<Text>().text="成就";
		
	}
	
}
