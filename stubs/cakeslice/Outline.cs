// Stand-in for the cakeslice outline renderer: keeps the outline colour index, draws nothing.
using UnityEngine;

namespace cakeslice
{
    /// <summary>Marks a renderer for an outline in one of the outline colours.</summary>
    public class Outline : MonoBehaviour
    {
        public int color;
    }
}
