/*
 * Keeps an editable list of demo items and rebuilds the shown list from it on Awake and after each
 * insert or removal at index doAt, which the editor buttons trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using SolreVio;
using SolreVio.ScreenControl;

public class DemoListController : ListController<DemoListElement, DemoListItem>
{
    public List<DemoListItem> dataItems;

    public DemoListItem addItem;

    public int doAt;

    void Awake()
    {
        Refresh();
    }

    [EditorButton]
    public void Refresh()
    {   
        //Initialize the list with the dataItems.
        FillList(dataItems);
    }

    [EditorButton]
    public void AddGivenItem()
    {
        // Inserts a new copy rather than addItem itself, because DemoListElement matches items by
        // reference and a copy counts as a new item.
        dataItems.Insert(doAt, new DemoListItem { name = addItem.name, icon = addItem.icon, score = addItem.score });

        Refresh();
    }

    [EditorButton]
    public void RemoveAt()
    {
        dataItems.RemoveAt(doAt);

        Refresh();
    }
}
