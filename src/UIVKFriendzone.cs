/*
 * Shows the signed-in user's VK friends as a paged list of panels. Enabling the object requests up
 * to 500 friends with names and 100-pixel photos. The response's items are kept and drawn one page
 * at a time, and each photo loads in its own coroutine. Move steps the page with wrap-around and
 * redraws, while Start sets the shared send-ask callback to issue an app invite.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using com.playGenesis.VkUnityPlugin;
using UnityEngine.UI;
using Garnotor.VK.Utils;

public class UIVKFriendzone : MonoBehaviour
{
		private VkApi vkApi;
		[SerializeField]
		private GameObject friendPanel;
		[SerializeField]
		private GameObject panelParent;
		[SerializeField]
		private GameObject objLoading;
		public int PageSize = 5;

		/// <summary>
		/// Stays 1 until a friends response arrives and OnLoadFriends recomputes it.
		/// </summary>
		private int MaxPage = 1;

		//vk friends
		private List<object> items;
		List<MySocialFriend> friends;

		private void Start ()
		{
				vkApi = VkApi.VkApiInstance;
				// A confirmed friend gets the game's invite.
				MySocialFriendPanel.onFriendSendAsk = (id, name, photo) => vkApi.Call (new VKRequest { url = "apps.sendRequest?user_id=" + id + "&type=invite" });
		}

		private void OnEnable ()
		{
				VKRequest request = new VKRequest {
						url = "friends.get?user_id=" + VkApi.CurrentToken.user_id + "&order=name&fields=photo_100&count=500",
						CallBackFunction = OnLoadFriends
				};
				VkApi.VkApiInstance.Call (request);
				objLoading.SetActive (true);

		}

		private void OnLoadFriends (VKRequest req)
		{
				// On error only the loading indicator is hidden, so items and the existing panels
				// keep their previous state.
				if (req.error != null) {
						objLoading.SetActive (false);
						return;
				}
				var json = com.playGenesis.VkUnityPlugin.MiniJSON.Json.Deserialize (req.response) as Dictionary<string, object>;
				var response = json ["response"] as Dictionary<string, object>;
				items = response ["items"] as List<object>;
				ListUpdate ();
	
				// Page count for the wrap-around in Move, e.g. 12 items with PageSize 5 gives 11 /
				// 5 + 1 = 3 pages, 10 items 2 pages, and an empty list still 1 page.
				MaxPage = (items.Count - 1) / PageSize + 1;
		}

		private void ListUpdate ()
		{
				friends = new List<MySocialFriend> ();
				// Destroy is deferred to the end of the frame, so the children stay in place while
				// this index loop runs.
				for (int i = 0; i < panelParent.transform.childCount; i++) {
						Destroy (panelParent.transform.GetChild (i).gameObject);
				}
				// Covers indices Page * PageSize through (Page + 1) * PageSize - 1, e.g. Page 1
				// with PageSize 5 reads 5 to 9.
				for (int i = Page * PageSize; i < (Page + 1) * PageSize; i++) {

						// Slots past the list end still get a panel with its images and button
						// disabled, so each page shows PageSize slots; e.g. 12 items on page 2
						// reads indices 10 to 14, giving two friends and three blank slots.
						if (i >= items.Count) {
								GameObject obj = Instantiate (friendPanel);
								obj.transform.SetParent (panelParent.transform, false);
								obj.SetActive (true);

								foreach (var imgs in obj.GetComponentsInChildren <Image>()) {
										imgs.enabled = false;
								}

								obj.GetComponent <Button> ().enabled = false;
								continue;
						}

						var friend = VKUser.Deserialize (items [i]);
						friends.Add (new MySocialFriend (friend.id.ToString (), friend.first_name + " " + friend.last_name, friend.photo_100));

						GameObject fr_obj = Instantiate (friendPanel);
						fr_obj.transform.SetParent (panelParent.transform, false);
						// The panel starts without a photo, and LoadPhoto sets it once the
						// download finishes.
						fr_obj.GetComponent <MySocialFriendPanel> ().Set (null, friend.first_name + " " + friend.last_name, friend.id.ToString ());
			
						fr_obj.transform.localScale = Vector3.one;
						fr_obj.SetActive (true);
						StartCoroutine (LoadPhoto (fr_obj.GetComponent <MySocialFriendPanel> (), friend.photo_100));
			
		
	
				}
				objLoading.SetActive (false);
		}

		IEnumerator LoadPhoto (MySocialFriendPanel fr_panel, string path)
		{
				var www = new WWW (path);
				// Waits for the download to finish before the texture is applied and the request
				// disposed.
				yield return www;
				fr_panel.SetPhoto (www.texture);
				www.Dispose ();
		}

		public void Close ()
		{
				gameObject.SetActive (false);
		}

		/// <summary>
		/// Zero-based page index, not reset when the object is re-enabled and reloads.
		/// </summary>
		int Page;

		public virtual void Move (bool right)
		{
				if (right) {
						// With MaxPage 3, moving right from page 2 wraps to 0, and moving left
						// from 0 wraps to 2.
						if (Page >= MaxPage - 1) {
								Page = 0;
						} else {
								Page += 1;
						}
				} else {
						if (Page <= 0) {
								Page = MaxPage - 1;
						} else {
								Page -= 1;
						}
				}
	
				ListUpdate ();
		}
}
