using UnityEngine;
using UnityEngine.UI;
using SolreVio;
using SolreVio.ScreenControl;

public class DemoListElement : ListElement<DemoListItem>
{
    public Image iconImage;
    public Text nameText;
    public Text scoreText;
    public RectTransform uiTransform { get; private set; }

    float baseHeight;

    public override void Awake()
    {
        uiTransform = gameObject.GetComponent<RectTransform>();
        baseHeight = uiTransform.sizeDelta.y;

        base.Awake();
    }

    //All setup of the element, from the sent in index and item data of the controller
    public override void SetListElement(int i, DemoListItem item)
    {
        base.SetListElement(i, item);   //It is important to keep track of the item, like this,
                                        //for the list logic to function properly.
        
        if(iconImage != null)           //This does not have to be done, it is just a functionality
        {                               //example.
            iconImage.sprite = item.icon;
        }

        nameText.text = item.name;
        scoreText.text = "" + item.score;

        // Starts collapsed so Update grows it to full height as an appearing animation.
        uiTransform.sizeDelta = uiTransform.sizeDelta.WithY(0f);
        gameObject.SetActive(true);
    }

    public override bool ContainsItem(DemoListItem item)
    {
        // Reference equality: two items with the same values still count as different items.
        return this.item == item;
    }

    protected override void OnRemove()
    {
        //Do any animations, sounds, and such before finishing the removal process.
    }

    void Update()
    {
        //A little scaling, as a quick example of how to animate the items.
        float targetHeight = baseHeight;

        if(isSelected)
        {
            targetHeight *= 2f;
        }

        if(isRemoving)
        {
            targetHeight = 0f;
        }

        Vector2 sizeDelta = uiTransform.sizeDelta;

        if(sizeDelta.y != targetHeight)
        {
            // Moves four times the base height per second, so a full grow or shrink takes a
            // quarter second; unscaled time keeps it running while paused.
            sizeDelta.y = Mathf.MoveTowards(sizeDelta.y, targetHeight, 4f * baseHeight * Time.unscaledDeltaTime);
            uiTransform.sizeDelta = sizeDelta;
        }

        // MoveTowards lands exactly on zero, so removal completes as soon as the shrink finishes.
        if(sizeDelta.y == 0f && isRemoving)
        {
            CompleteRemove();
        }
    }
}
