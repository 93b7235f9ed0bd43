/*
 * Outlines an interactable while players hover it, tinted with the team outline colour of
 * whichever hovering player arrived first. A list tracks hovering players without duplicates. Each
 * hover change recomputes the outline, which turns off only when the list empties.
 */
using cakeslice;
using System.Collections.Generic;
using UnityEngine;

public class HighlightObject : InteractableListener {

    private Outline[] outlines;

    private List<PlayerInteractController> hoverPlayers;

    protected override void Awake() {
        base.Awake();
        // will get all the outlines present in this instance
        outlines = GetComponentsInChildren<Outline>();
        // by default hide outline
        for (int i = 0; i < outlines.Length; i++) {
            outlines[i].enabled = false;
        }

        hoverPlayers = new List<PlayerInteractController>();
    }

    private void Start()
    {
        for (int i = 0; i < outlines.Length; i++)
        {
            outlines[i].enabled = false;
        }
    }

    protected override void HoverStart(PlayerInteractController player) {
        // Repeated hover-starts are ignored so one player is never counted twice.
        if (!hoverPlayers.Contains(player)) {
            hoverPlayers.Add(player);
            UpdateOutline();
        }
    }

    protected override void HoverEnd(PlayerInteractController player) {
        if (hoverPlayers.Contains(player)) {
            hoverPlayers.Remove(player);
            UpdateOutline();
        }
    }

    private void UpdateOutline() {
        PlayerInteractController outlinePlayer = null;
        if (hoverPlayers.Count > 0) {
            // The earliest remaining hoverer sets the colour; if they leave, the next in order
            // takes over.
            outlinePlayer = hoverPlayers[0];
        }

        // set outlines true depending on what we have
        for (int i = 0; i < outlines.Length; i++) {
            outlines[i].enabled = outlinePlayer != null;
            if (outlinePlayer != null) {
                outlines[i].color = outlinePlayer.player.Team.team.outlineColorIndex;
            }
        }


    }
}
