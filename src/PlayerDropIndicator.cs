/*
 * Marks the grid point where a held snappable object would land, tinted with the carrier's team
 * color. SetupIndicator must bind the carrier before the first LateUpdate, which reads it every
 * frame.
 */
using UnityEngine;
using SolreVio;

public class PlayerDropIndicator : MonoBehaviour
{
    private PlayerCarryController carrier;

    private MeshRenderer meshRender;

    public LerpMoveValue moveSpeed;

    private void Awake()
    {
        meshRender = gameObject.GetComponentInChildren<MeshRenderer>();

        meshRender.enabled = false;
    }

    private void Start()
    {
        meshRender.enabled = false;
    }

    public void SetupIndicator(PlayerCarryController carrier)
    {
        this.carrier = carrier;
        this.carrier.onPickedUp += TryStartIndicator;
        this.carrier.onReleased += StopIndicator;

        meshRender.enabled = false;

        // Takes the team color but keeps the material's existing alpha.
        meshRender.material.color = carrier.player.Team.team.teamColor.WithA(meshRender.material.color.a);
    }

    private void TryStartIndicator(PickupableObject obj)
    {
        if (obj.GetComponent<SnappableObject>() != null)
        {
            // Snaps straight to the target when shown so it does not glide in from its last spot;
            // only x and z follow the grid, and the height stays.
            transform.position = PerspectiveGrid.instance.GetNearestPointOnGrid(carrier.dropTarget.position).WithY(transform.position.y);
            meshRender.enabled = true;
        }
    }

    private void StopIndicator(PickupableObject obj)
    {
        meshRender.enabled = false;
    }

    private void LateUpdate()
    {
        Vector3 targetPosition = PerspectiveGrid.instance.GetNearestPointOnGrid(carrier.dropTarget.position).WithY(transform.position.y);
        if (transform.position != targetPosition)
        {
            // Eases toward the target each frame, hidden or not.
            transform.position = moveSpeed.Move(transform.position, targetPosition, -1f);
        }
    }
}
