/**
 * LandScenes設計書v2ではなくv3を基礎に作っている.
 * roomと区別がつくようにするため.
 */

using System;
using UnityEngine;
using Game.Avatar;
using Spine.Unity;
using System.Collections;
using UnityEngine.SceneManagement;
using Game.Page;
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;
using GameSystem;
using GameSystem.UI;
using Game.Avatar.Coorde;
using Game.Network;
using Game.Room;
using Master.Clerk;
using Arbor;
using GameSystem.Pattern;
using UnityEngine.UI;

namespace Game {

/// <summary>
/// Town page: touch drags scroll every TownScroll layer with a speed that fades back to zero, and
/// the avatar walks in the scroll direction. Taps open a present box, a profile or a shop. Random
/// visitors are fetched each time the state begins, unless it is re-entered by going back.
/// </summary>
public class Town : Page.PageBehaviour {

	 /// <summary>
	 /// Awake and OnStateBegin add one, OnStateBack subtracts one, and OnStateBegin reloads
	 /// visitors when the count is above 0, then resets it to 0. Example: first entry 0→1 (Awake)→2
	 /// (begin): reload. Back then begin: 0→-1→0: no reload.
	 /// </summary>
	 short m_IsRandomReload = 0;
    /// <summary>
    /// Subtracted from the scroll speed once per frame, not scaled by time, while no scroll touch
    /// is active.
    /// </summary>
    [SerializeField]
    float STOPSPEED = 0.8f;

    /// <summary>
    /// The enum index sets the z band that GetTouchHit searches, so the order of members matters.
    /// </summary>
    enum TouchLayer {
        bg,             // 最背景
        city,           // 街（クラウドの背景）　景色
        cloud,          // お城
        ground,         // 影と芝生
        deco,           // 石垣
        shop,           // ショップ
        friend,         // 知り合い
        avatar,         // アバター
        clerk,          // お手伝い
        present,        // ランダムガチャ
        bush
    }

    // タッチ状態のフェーズ
    enum TouchMode {
        NONE,
        SCROLL
    }

	[SerializeField]
	private Avatar.Avatar m_Avatar;
	[SerializeField]
	AvatarCoordinator m_ClerkCoorde;
	[SerializeField]
	AvatarCoordinator[] m_TownRandoms;
	[SerializeField]
	GameObject[] m_PresentBox;
	[SerializeField]
	GameObject m_PresentItem;
	[SerializeField]
	CanvasGroup m_PresentNumPlate;
	[SerializeField]
	Text[] m_TimerText;
	[SerializeField]
	GameObject m_TimerBase;
	[SerializeField]
    Camera m_Camera;

	/// <summary>
	/// Filled in Awake from child objects; every entry receives the same m_ScrollSpeed each frame.
	/// </summary>
	TownScroll[] m_GetScrList;
    Game.Avatar.AvatarCoordinator m_AvaterCoorde;
	AvatarCoordinator[] m_RandomCoordes;
    /// <summary>
    /// Largest speed a single swipe event can set, in either direction.
    /// </summary>
    [SerializeField]
    float SCROLLLIMITMAX = 16f;
    /// <summary>
    /// A negative value shows the avatar unflipped and a positive value flipped; zero plays the
    /// "stay" animation.
    /// </summary>
    float m_ScrollSpeed;
    Vector3 m_OldPos;
    Vector3 m_NewPos;
	/// <summary>
	/// Non-null while GetPresentCoroutine runs; touch input is ignored and the scroll mode is held
	/// at NONE until it clears.
	/// </summary>
	UnityEngine.Coroutine m_Coroutine;
	UnityEngine.Coroutine m_PresentWeb;
	UnityEngine.Coroutine m_RandomWeb;
	bool m_IsUITouch;
	/// <summary>
	/// Set when the town tutorial scene is loaded; cleared after a present has been received.
	/// </summary>
	bool m_IsScrollLock;
	/// <summary>
	/// One flag per present box, indexed by slot number minus one; it blocks opening the same box
	/// twice.
	/// </summary>
	bool[] m_PresentOpens;


	TouchMode m_TouchMode;

	//--------------------------------------

	void TownRandomEnd(TownRandom getData) {
		if (getData == null) { return; }
		if (getData.data.body_list == null) { return; }
		// Only as many visitors as there are templates are shown. Example: 8 bodies and 5
		// templates give 5 visitors.
		m_RandomCoordes = new AvatarCoordinator[Mathf.Min(getData.data.body_list.Length, m_TownRandoms.Length)];
		for (int i = 0; i < m_RandomCoordes.Length;i++) {
			var newcoorde = UnityEngine.Object.Instantiate(m_TownRandoms[i], m_TownRandoms[i].transform.parent);
			// Until the Diary tutorial flag is set, slot 0 shows the Quest_Friend clerk and is
			// named "13"; the friend tap parses that name as a user id.
			if ((TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Diary) == 0 && i == 0) {
				newcoorde.AttachCoorde(CoordeData.Create(ClerkList.Instance[ClerkArea.Quest_Friend].avatar_code_data));
				newcoorde.gameObject.name = "13";
			} else {
				var body = getData.data.body_list[i];
				newcoorde.AttachCoorde(CoordeData.Create(body.avatar_code_data));
				// The object name carries the user id, which the friend tap reads back with
				// Int32.Parse.
				newcoorde.gameObject.name = body.user_id.ToString();
			}
			newcoorde.gameObject.SetActive(true);
			m_RandomCoordes[i] = newcoorde;
		}
		m_RandomWeb = null;
	}

	void TownTimerUpdate(string getstr,bool active) {
		m_TimerBase.SetActive(active);
		if (m_TimerText != null) {
			foreach (var item in m_TimerText) {
				item.text = getstr;
			}
		}
	}

	public override void OnStateBack() {
		base.OnStateBack();
		m_IsRandomReload--;
	}

	public override void OnStateBegin() {
		base.OnStateBegin();
		GameManager.Instance.TouchMask(false);
		m_IsRandomReload++;
		if (m_IsRandomReload > 0) { 
			// Visitors from the previous visit are destroyed before new ones are requested, and
			// any pending request is cancelled.
			if(m_RandomCoordes != null) {
				foreach (var item in m_RandomCoordes) {
					Destroy(item.gameObject);
				}
			}
			Apis.CancelRequest(m_RandomWeb);
			m_RandomWeb = Apis.WebRequest<TownRandom>("town/getramdom.json", new WWWForm(), TownRandomEnd);
		}
		m_IsRandomReload = 0;
		// Subscribed here and removed in OnStateEnd, so the timer text updates only while this
		// state is active.
		Main.Instance.m_CallBackTownTime += TownTimerUpdate;
		Audios.PlayBgm(5, true);
	}
	public override void OnStateEnd() {
		Main.Instance.m_CallBackTownTime -= TownTimerUpdate;
	}

	void OnDestroy() {
		// Cancels both requests so their callbacks do not run on a destroyed page.
		Apis.CancelRequest(m_RandomWeb);
		Apis.CancelRequest(m_PresentWeb);
		base.OnDestroy();
	}
	void Awake() {
		base.Awake();
		GameManager.Instance.TouchMask(false);
		this.m_GetScrList = this.GetComponentsInChildren<TownScroll>();
		this.m_AvaterCoorde = this.GetComponent<Game.Avatar.AvatarCoordinator>();
		// The templates stay hidden; TownRandomEnd shows clones of them instead.
		foreach (var item in m_TownRandoms) {
			item.gameObject.SetActive(false);
		}
		m_IsRandomReload++;
		Main.Instance.TownTimerReset();
	}

	// Use this for initialization
	void Start() {
		// Each layer is set up before Update first calls ScrollUpdate.
		foreach (var item in m_GetScrList) {
			item.ScrollSetup();
		}

		// The loading overlay stays up until the player's outfit has been attached.
		GameSystem.UI.Loading.StartLoading();
		m_AvaterCoorde.AttachCoorde(CoordeData.Create(CoordeModel.Instance.GetNowSlot.avatar_code_data), () => {
			GameSystem.UI.Loading.EndLoading();
		});
		m_ClerkCoorde.AttachCoorde(CoordeData.Create(ClerkList.Instance[ClerkArea.Town].avatar_code_data));
		foreach (var item in m_PresentBox) {
			item.SetActive(false);
		}
		m_PresentOpens = new bool[m_PresentBox.Length];
		for (int i = 0; i < m_PresentBox.Length; i++) {
			m_PresentOpens[i] = false;
		}
		var sendForm = new WWWForm();
		sendForm.AddField("gacha_id", 5);
		m_PresentWeb = Apis.WebRequest<CheckTownGacha>("gacha/checktowngacha.json", sendForm, (check) => {
			if (check != null && check.status == 0) {
				// Needs at least five entries in m_PresentBox; a box is shown when its slot value
				// is 0.
				m_PresentBox[0].SetActive(check.data.slot1 == 0);
				m_PresentBox[1].SetActive(check.data.slot2 == 0);
				m_PresentBox[2].SetActive(check.data.slot3 == 0);
				m_PresentBox[3].SetActive(check.data.slot4 == 0);
				m_PresentBox[4].SetActive(check.data.slot5 == 0);
				if (check.data.limit_time != null) {
					Main.SetTownTime(check.data.limit_time.time);
				}
			}
			m_PresentWeb = null;
		});
		// When the tutorial scene is not already present and the Town flag is unset, the server
		// call is followed by loading TutorialNavi4 on top and locking scrolling.
		if (!SingletonMonoBehaviour<TutorialNavi4>.isInstance
			&& (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Town) == 0) {
			Apis.WebRequest<ErrorCode>("town/tutorialtown.json", new WWWForm(), (result) => {
				SceneManager.LoadScene("TutorialNavi4", LoadSceneMode.Additive);
				m_IsScrollLock = true;
			}, true, true);
		}
    }

	// Update is called once per frame
	void Update() {
        // Touch input sets the speed first, and the layers then move by it in the same frame.
        TouchScrollUpdate();
		UpdatePosition();
	}
    /// <summary>
    /// タッチでの左右スクロール
    /// </summary>
    void TouchScrollUpdate() {
        var eztouch = EasyTouch.current;
		if (eztouch != null) {
			// ドラッグ中のタッチがUIだったら（）
			if(eztouch.pickedUIElement != null || eztouch.IsOverUIElement()) {
				m_IsUITouch = true;
			} else if (!m_IsUITouch || eztouch.type == EasyTouch.EvtType.On_TouchStart) {
				m_IsUITouch = false;
				if (m_Coroutine != null) {
					m_TouchMode = TouchMode.NONE;
				} else {
			        switch (eztouch.type) {
			            // Tap targets are checked in order: present box, own avatar, friend, shop;
			            // the first hit wins.
			            case EasyTouch.EvtType.On_SimpleTap: {
			                var worldpos = m_Camera.ScreenToWorldPoint(eztouch.position);
			                var hit = GetTouchHit(worldpos, TouchLayer.present);
			                if (hit != null) {
			                    m_Coroutine = StartCoroutine(GetPresentCoroutine(hit));
			                } else {
			                    hit = GetTouchHit(worldpos, TouchLayer.avatar);
			                    if (hit != null) {
									Audios.PlaySe(Audios.Se.OK);
			                        GotoNext("MyProfile");
			                    } else {
			                        hit = GetTouchHit(worldpos, TouchLayer.friend);
			                        if (hit != null) {
										Audios.PlaySe(Audios.Se.OK);
										DontDestroyClass.ParamTable(this, "user_id", Int32.Parse(hit.gameObject.name));
										GotoNext("OtherProfile");
			                        } else {
			                            var shopHit = GetTouchHit(worldpos, TouchLayer.shop);
			                            if (shopHit != null) {
			                                var townShop = shopHit.GetComponent<TownShop>();
			                                // Shops whose scene is empty do not react to a tap.
			                                if (!String.IsNullOrEmpty(townShop.scene)) {
												Audios.PlaySe(Audios.Se.OK);
												GotoNext(townShop.scene);
			                                }
			                            }
			                        }
			                    }
			                }
			                break;
			            }
			            case EasyTouch.EvtType.On_TouchDown: {
							if (m_IsScrollLock) { break; }
							// A scroll starts only from NONE; it resets the speed and sets both
							// positions to the touch point.
							if (m_TouchMode == TouchMode.NONE) {
			                    m_TouchMode = TouchMode.SCROLL;
			                    m_ScrollSpeed = 0;
			                    m_NewPos = eztouch.position;
			                    m_OldPos = m_NewPos;
			                    break;
			                }
			                break;
						}
						// Ending the touch returns to NONE, so the speed starts fading on this
						// frame.
						case EasyTouch.EvtType.On_TouchUp: {
							m_TouchMode = TouchMode.NONE;
							break;
						}
			            case EasyTouch.EvtType.On_Swipe: {
							if (m_IsScrollLock) { break; }
							// ここはスクロールのみ受け止める.
							m_OldPos = m_NewPos;
			                m_NewPos = eztouch.position;
			                var velocity = m_NewPos - m_OldPos;
							m_ScrollSpeed = LimitCheck(-velocity.x, SCROLLLIMITMAX);
							break;
						}
			        }
				}
			}
		}
        if (m_TouchMode == TouchMode.NONE) {
            AccelDownSpeed(STOPSPEED);
        }
    }
	/// <summary>
	/// Clamps the magnitude to |limvec| and keeps the sign. Example: (-20, 16) returns -16; (5, 16)
	/// returns 5.
	/// </summary>
	float LimitCheck( float incheckvec, float limvec ) {
		var limabs = Mathf.Abs( limvec );
		var inabs = Mathf.Abs( incheckvec );
		if (limabs < inabs) {
			if (incheckvec < 0) {
				incheckvec = -limabs;
			} else {
				incheckvec = limabs;
			}
		}
		return incheckvec;
	}

    /// <summary>
    /// あそびタップ中に減速処理を効かせる
    /// </summary>
    void AccelDownSpeed(float downspeed) {
        // Moves the speed toward zero without crossing it. Example: 1.0 with 0.8 gives 0.2, then 0
        // (not -0.6).
        if (m_ScrollSpeed > 0) {
            m_ScrollSpeed += -downspeed;
            if (m_ScrollSpeed < 0) {
                m_ScrollSpeed = 0;
            }
        } else if (m_ScrollSpeed < 0) {
            m_ScrollSpeed += downspeed;
            if (m_ScrollSpeed > 0) {
                m_ScrollSpeed = 0;
            }
        }

    }
    /// <summary>
    /// 計算結果を反映させるスクリプト
    /// </summary>
    void UpdatePosition() {
        foreach (var item in m_GetScrList){
			item.ScrollUpdate(m_ScrollSpeed);
		}
        if (m_ScrollSpeed < 0) {
            m_Avatar.skeletonAnimation.Skeleton.FlipX = false;
            m_Avatar.NewPlay(Avatar.Avatar.AnimationTrack.Motion, "walk", true);
        } else if (m_ScrollSpeed > 0) {
            m_Avatar.skeletonAnimation.Skeleton.FlipX = true;
            m_Avatar.NewPlay(Avatar.Avatar.AnimationTrack.Motion, "walk", true);
        } else {
            m_Avatar.NewPlay(Avatar.Avatar.AnimationTrack.Motion, "stay", true);
        }
    }

    GameObject GetTouchHit(Vector2 worldpos, TouchLayer layer) {
        // Searches colliders whose z depth lies within ±5 of -10×layer. Example: avatar (7)
        // searches -75 to -65.
        var offset = 0 - (int) layer * 10;
        var hit = Physics2D.OverlapPoint(worldpos, -5, offset - 5, offset + 5);
        return hit != null ? hit.gameObject : null;
    }

    IEnumerator GetPresentCoroutine(GameObject present) {
		CommonData.ItemInfo info = null;
		var isEnd = false;
		var isError = false;
		// The object name is the 1-based slot number; it is sent to the server and used minus one
		// to index m_PresentOpens.
		var slot = Int32.Parse(present.name);
		// For a box already opened, the coroutine waits one frame, clears m_Coroutine so input
		// resumes, and stops.
		if (m_PresentOpens[slot-1]) {
			yield return null;
			m_Coroutine = null;
			yield break;
		}
		// The slot is marked before the request so repeated taps cannot send it twice; an error
		// clears the mark again.
		m_PresentOpens[slot-1] = true;
		var form = new WWWForm();
		form.AddField("gacha_id", 5);
		// Each request gets a fresh GUID as its order id.
		form.AddField("order_id", Guid.NewGuid().ToString());
		form.AddField("slot", slot);
        m_PresentWeb = Apis.WebRequest<TownGacha>("gacha/towngachaexecute.json", form, (gacha) => {
            if (gacha != null && gacha.status == 0) {
				info = gacha.data.info;
				if (gacha.limit_time != null) {
					Main.SetTownTime(gacha.limit_time.time);
				}
				switch (info.item_type) {
					case ItemType.Avatar: {
						CoordeModel.Instance.AddInventory(new CommonData.BuyIDs[] { new CommonData.BuyIDs() {
							id = info.inventory_info.id,
							item_id = info.id
						} }, 12);
						break;
					}
					case ItemType.Room: {
						RoomServerDataModel.Instance.AddInventory(new CommonData.BuyIDs[] { new CommonData.BuyIDs() {
							id = info.inventory_info.id,
							item_id = info.id
						} }, 12);
						break;
					}
					case ItemType.Consume: {
						// For consumables only the item list is refreshed; the result callback
						// does nothing.
						GameManager.Instance.GetItemList((success) => {});
						break;
					}
					case ItemType.Coin: {
						GameManager.Instance.AddCoin(info.count, true);
						break;
					}
				}
            } else {
				isError = true;
			}
			// Set on success and on error alike, so the wait below always ends once the callback
			// runs.
			isEnd = true;
			m_PresentWeb = null;
        });

		yield return new WaitWhile(() => { return !isEnd; });

		// Clearing the handle lets touch input resume, both after an error and while the present
		// animation plays.
		m_Coroutine = null;
		if (isError) {
			m_PresentOpens[slot-1] = false;
			SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox(
				Texts.@get(Texts.Category.Town, Texts.Family.Dialog, 2),
				null);
		} else {
			// チュートリアル.
			if (SingletonMonoBehaviour<TutorialNavi4>.isInstance
				&& (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Town) == 0) {
				// The Town tutorial flag is saved once the first present has been received during
				// the tutorial.
				TutorialNaviManager.Instance.SaveQFlag(TutorialQuestFlag.Town, () => { });
			}
			var getpresent = new GameObject("GetPresent").AddComponent<TownGetPresent>();
			scene.sceneBehaviour.AddActiveList(getpresent.gameObject);
			getpresent.StartAnimation(present.GetComponent<SkeletonAnimation>(), m_PresentItem, m_PresentNumPlate, m_Camera, info);
			// Unity's null comparison is true once the TownGetPresent object has been destroyed,
			// which ends this wait.
			yield return new WaitWhile(() => { return null != getpresent; });
			// チュートリアル.
			if (SingletonMonoBehaviour<TutorialNavi4>.isInstance
				&& (TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.TownBox) == 0) {
				// TownBox is set only in memory here; unlike Town, it is not passed to SaveQFlag.
				TutorialNaviManager.Instance.QFlag |= TutorialQuestFlag.TownBox;
			}
			m_IsScrollLock = false;
		}
    }
}

}
