/*
 * At Start, copies materials from the spawn object's children onto the goal object's children by
 * index. It then instantiates the goal at a set position, parented to this object's
 * PerspectiveGrid.
 */
using UnityEngine;

public class ObjectiveSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject spawnObject;
    public GameObject SpawnObject
    {
        set { spawnObject = value; }
        get { return spawnObject; }
    }

    [SerializeField]
    private GameObject goalObject;

    [SerializeField]
    private PerspectiveGrid perspectiveGrid;

    [SerializeField]
    private Vector3 position;

    // Start is called before the first frame update
    void Start()
    {
        perspectiveGrid = GetComponent<PerspectiveGrid>();
        SpawnGoalObjective();
    }

    private void SpawnGoalObjective()
    {
        for (int i = 0; i < spawnObject.transform.childCount; i++)
        {
            // The goal object is changed before Instantiate, so the copy carries these materials.
            goalObject.transform.GetChild(i).GetComponent<Renderer>().sharedMaterials = spawnObject.transform.GetChild(i).GetComponent<Renderer>().sharedMaterials;
        }

        Instantiate(goalObject, position, Quaternion.identity, perspectiveGrid.transform);
    }
}
