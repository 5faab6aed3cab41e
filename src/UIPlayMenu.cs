/*
 * Shows the in-game coin and crystal counters and handles pausing. While the menu is enabled, it
 * listens to Control.OnCollect and refreshes both labels when a coin or crystal is collected.
 * Enabling the menu also sets the pause flag to off and hides the pause panel. Pause toggles
 * Time.timeScale between 0 and 1, shows or hides the panel, and raises OnPause with the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPlayMenu : MonoBehaviour
{
    [SerializeField]
    Text txtScore;
    [SerializeField]
    Text txtCry;

    [SerializeField]
    GameObject pausePanel;

    public static event Action<bool> OnPause;


    void OnEnable()
    {
        txtScore.text = GameController.Instance.Score.Coins.ToString();
        txtCry.text = GameController.Instance.Score.Cry.ToString();
        _pause = false;
        pausePanel.SetActive(false);


        Control.OnCollect += OnCollect;
    }


    void OnDisable()
    {
        Control.OnCollect -= OnCollect;
    }

    void OnCollect(ElementType element)
    {
        // Other element types leave the labels as they are.
        if (element== ElementType.Coin || element==ElementType.Crystal)
		{
			txtScore.text = GameController.Instance.Score.Coins.ToString();
			txtCry.text = GameController.Instance.Score.Cry.ToString();
		}
    }

    public void Pause()
    {
        _pause = !_pause;
        if (_pause)
        {
            Time.timeScale = 0f;
            pausePanel.SetActive(true);
        }
        else
        {
            Time.timeScale = 1f;
            pausePanel.SetActive(false);
        }

        OnPause(_pause); // вызов события передаем туда текущее состояние паузы
    }

    bool _pause { get; set; }
}
