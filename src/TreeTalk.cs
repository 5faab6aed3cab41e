/*
 * Shows one phrase, picked at random from a fixed list, in the tree's speech text when the object
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreeTalk : MonoBehaviour
{
    [SerializeField] private Text txtTalk;

    string[] phrase = new string[] { "Дратути!",
            "Я головой то понимаю... только ротом сказать не могу!",
            "Лайк, если тоже считаешь Арлекино лучшим синглом 1975 года.",
            "Ну что, и где в этом году будет проходить Каннский фестиваль?",
            "Я бы хотел покрестить сына... только с религией еще не определился...",
            "Поливай меня! Поливай меня полностью!",
            "Псс! Эй, приятель! Тебе картошки пару мешков не отсыпать?",
            "Сегодня завтра будет вчера, еще вчера сегодня было завтра...",
            };

	void Start ()
    {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // come out.
        txtTalk.text = phrase[Random.Range(0, phrase.Length)];
    }
}
