/*
 * Shows or hides a reward slot. Set turns on this object's Image and every child, then fills the
 * picture and caption. Delete turns them all off, and both Start and Take call it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Drop : MonoBehaviour 
{
    public Image DropImage;

    public Text DropText;

    Image img;

    void Start () 
    {
        img = GetComponent<Image>();
        Delete();
    }
	
	void Update () {
		
	}

    public void Set(Texture2D pic, string text)
    {
        // Set or Delete can run before Start has cached the Image, so it is fetched here if still
        // missing.
        if (img == null)
            img = GetComponent<Image>();
        img.enabled = true;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        DropImage.sprite = Sprite.Create(pic, new Rect(0, 0, pic.width, pic.height), new Vector2(0, 0));
        DropText.text = text;
    }

    public void Delete()
    {
        if (img == null)
            img = GetComponent<Image>();
        img.enabled = false;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void Take()
    {
        Delete();
    }
}
