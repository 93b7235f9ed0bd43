/*
 * Each LateUpdate sets the sorting order from world y, on the object's SortingGroup if it has one
 * and otherwise on its SpriteRenderer, so lower objects draw in front.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SolreVio.GameEffects
{
public class SpriteYSorter : MonoBehaviour 
{
    public SortingGroup sortingGroup { get; protected set; }
    public SpriteRenderer spriteRenderer { get; protected set; }

    public int offset;

    private void Awake ()
    {
        sortingGroup = gameObject.GetComponent<SortingGroup>();

        if (sortingGroup == null)
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }
    }

    private void LateUpdate ()
    {
        // The cast truncates toward zero, so y 2.7 gives -2.
        int sort = -(int)(transform.position.y) + offset;
        if (sortingGroup != null) { sortingGroup.sortingOrder = sort;}
        if (spriteRenderer != null) { spriteRenderer.sortingOrder = sort;}
    }
}
}
