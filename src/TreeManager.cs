/*
 * Drives the tree screen. Each pour counts toward the next level's required waterings, then drops
 * fruits whose crystals go to the Passport and are shown one at a time. Tree level, waterings,
 * last watering time and crystals are all kept in GameController's Passport. After the reward
 * display, a timer coroutine counts down the hour and keeps Pour disabled. Meanwhile it offers ad
 * and crystal unlockers, which end the wait by moving the last watering to DateTime.MinValue.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class TreeManager : MonoBehaviour
{    
    public string TreePath;
    public string FruitsPath;

    public GameObject TreeObject;

    public Text WateringsText;
    public Button PourButton;
    public Text TimerText;
    public Button AdsUnlocker;
    public Button CrystalUnlocker;

    public CrystalsCount CCount;

    public GameObject RewardObject;

    public int UnlockCost = 10;

    public float RewardInterval = 3;

    TimeSpan PourInterval;

    TreeParameters TParams;
    FruitParameters FParams;

    IEnumerator tmr;

    /// <summary>
    /// Positive while the wait runs: with a 60-minute interval and a watering 45 minutes ago it is
    /// 15 minutes; a last watering of DateTime.MinValue makes it deeply negative, which counts as
    /// ready.
    /// </summary>
    TimeSpan RemainedTime
    {
        get
        {
            return PourInterval - (DateTime.Now - GameController.Instance.Passport.LastWatering.ToSystemDateTime());
        }
    }

    private void Start()
    {
        PourInterval = new TimeSpan(0, 60, 0);
        TParams = Resources.Load<TreeParameters>(TreePath);

        Debug.Log(GameController.Instance.Passport.BestScore);

        FParams = Resources.Load<FruitParameters>(FruitsPath);
        ReloadObject();
        UpdateWaterings();

        StartCoroutine(tmr = timer());

        RewardedAdsHandler.RewardedVideoFinish += OnRewardedVideoShaw;
    }
    
	void OnDestroy()
	{
        RewardedAdsHandler.RewardedVideoFinish -= OnRewardedVideoShaw;
	}
    
    void ReloadObject()
    {
        Destroy(TreeObject);
        TreeObject = Instantiate(TParams.GetLevel(GameController.Instance.Passport.TreeLevel).Model);
    }

    void UpdateWaterings()
    {
        // The tree is at max when its level equals the Level of the last array entry, so the
        // levels are taken to be listed in ascending order.
        if (TParams.Levels[TParams.Levels.Length - 1].Level == GameController.Instance.Passport.TreeLevel)
        {
            WateringsText.text = "MAX LEVEL!";
            PourButton.interactable = false;
            TimerText.gameObject.SetActive(false);
        }
        else
        {
            WateringsText.text = string.Format("{0}/{1}", GameController.Instance.Passport.TreeWaterings,
                TParams.NextLevel(GameController.Instance.Passport.TreeLevel).Waterings);

            PourButton.interactable = true;
        }
    }

    void UpdateTimer()
    {
        if (RemainedTime.TotalSeconds < 0)
        {
            if (TimerText.gameObject.activeInHierarchy)
            {
                TimerText.gameObject.SetActive(false);
            }
            return;
        }
        else if(!TimerText.gameObject.activeInHierarchy)
        {
            TimerText.gameObject.SetActive(true);
        }

        // Hours are not padded while minutes and seconds are, so 15 minutes 7 seconds reads
        // 0:15:07.
        TimerText.text = string.Format("{0}:{1}:{2}", RemainedTime.Hours, LeftAdd(RemainedTime.Minutes, 2), LeftAdd(RemainedTime.Seconds, 2));
    }

    public virtual void Pour()
    {
        GameController.Instance.Passport.TreeWaterings += 1;
        // Reaching the next level's required waterings moves the tree up and restarts the count at
        // 0; with 3 required, the third pour levels it up.
        if (GameController.Instance.Passport.TreeWaterings == TParams.NextLevel(GameController.Instance.Passport.TreeLevel).Waterings)
        {
            GameController.Instance.Passport.TreeLevel = TParams.NextLevel(GameController.Instance.Passport.TreeLevel).Level;
            GameController.Instance.Passport.TreeWaterings = 0;
            ReloadObject();
        }

        UpdateWaterings();

        // This time starts the next hour-long wait that timer counts down.
        GameController.Instance.Passport.LastWatering = new JsonableDateTime(DateTime.Now);
        PourButton.interactable = false;

        Drop();
    }

    public void Drop()
    {
        Fruit[] fr = TakeFruits();

        foreach(var f in fr)
        {
            switch (f.Type)
            {
                case Fruit.FruitType.Crystals:
                    GameController.Instance.Passport.Cry.Value += f.Amount;
                    break;
                case Fruit.FruitType.Character:
                    break;
            }
        }
        
        CCount.Show();

        // The reward coroutine restarts the timer when it ends, so the cooldown display begins
        // only after the rewards are shown.
        StartCoroutine(reward(fr));
    }

    public virtual void AdsUnlock()
    {
        RewardedAdsHandler.Instance.ShowRewardedAd();
    }
    
    void OnRewardedVideoShaw()
	{
		// The countdown is stopped and the wait cleared. The refresh then hides the timer and
		// enables Pour again, unless the tree is at max.
		StopCoroutine(tmr);
        GameController.Instance.Passport.LastWatering = new JsonableDateTime(DateTime.MinValue);
        UpdateTimer();
        UpdateWaterings();
        UnlockersSet(false);
	}

    public virtual void CrystalUnlock()
    {
        // Needs at least UnlockCost crystals, 10 by default; the cost is subtracted after the wait
        // is cleared.
        if (GameController.Instance.Passport.Cry.Value < UnlockCost)
            return;

        StopCoroutine(tmr);
        GameController.Instance.Passport.LastWatering = new JsonableDateTime(DateTime.MinValue);
        UpdateTimer();
        UpdateWaterings();
        UnlockersSet(false);

        GameController.Instance.Passport.Cry.Value -= UnlockCost;
        CCount.Show();
    }

    Fruit[] TakeFruits()
    {
        TreeParameters.TreeLevel currentTree = TParams.GetLevel(GameController.Instance.Passport.TreeLevel);

        Fruit[] fruits = new Fruit[currentTree.Chances.Length];

        for (int i = 0; i < fruits.Length; i++)
        {
            fruits[i] = FParams.GetFruit(currentTree.Chances[i].CommonChance, currentTree.Chances[i].RareChance, currentTree.Chances[i].LegendaryChance);
        }

        return fruits;
    }

	public void Back()
	{
        SceneManager.LoadScene("game");
	}

    IEnumerator timer()
    {
        // Shows the unlockers and disables Pour during the wait; after the loop, UpdateWaterings
        // enables Pour again unless the tree is at max.
        UnlockersSet(true);

        PourButton.interactable = false;

        // Each pass waits one second before the next, so the display updates once a second until
        // the time runs out. At the last level there is no wait: the timer and unlockers hide at once.
        while (RemainedTime.TotalMilliseconds > 0 && TParams.Levels[TParams.Levels.Length - 1].Level != GameController.Instance.Passport.TreeLevel)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1);
        }

        UpdateTimer();
        UpdateWaterings();
        UnlockersSet(false);
    }

    IEnumerator reward(Fruit[] fr)
    {
        // Each crystal fruit is shown for RewardInterval seconds, 3 by default, counted in frame
        // time; other fruit types take only one frame.
        float t = 0;
        foreach(var x in fr)
        {
            switch (x.Type)
            {
                case Fruit.FruitType.Crystals:
                    RewardObject.SetActive(true);
                    RewardObject.GetComponentInChildren<Text>().text = "x" + x.Amount;

                    while (t < RewardInterval)
                    {
                        t += Time.deltaTime;
                        yield return null;
                    }
                    t = 0;

                    RewardObject.SetActive(false);
                    break;
            }
            yield return null;
        }

        StartCoroutine(tmr = timer());
    }

    void UnlockersSet(bool active)
    {
        AdsUnlocker.gameObject.SetActive(active);
        CrystalUnlocker.gameObject.SetActive(active);

        if (GameController.Instance.Passport.Cry.Value < UnlockCost)
        {
            CrystalUnlocker.interactable = false;
        }
        else
        {
            CrystalUnlocker.interactable = true;
        }
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; here it also sets the
    /// tree back to level 0 with no waterings.
    /// </summary>
    void Reset()
    {
        GameController.Instance.Passport.TreeLevel = 0;
        GameController.Instance.Passport.TreeWaterings = 0;
    }

    string LeftAdd(int a, int minChars)
    {
        // Pads with leading zeros to minChars, so 7 with 2 becomes 07 while 123 is left as is.
        string res = a.ToString();
        while (res.Length < minChars)
        {
            res = res.Insert(0, "0");
        }
        return res;
    }
}
