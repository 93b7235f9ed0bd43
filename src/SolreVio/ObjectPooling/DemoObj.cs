/*
 * A pooled demo sprite that takes its velocity range and sprite look from its prefab, draws a
 * random velocity each time it is handed out, and drifts by that velocity every frame.
 */
using UnityEngine;
using SolreVio.ObjectPooling;

namespace SolreVio.ObjectPooling
{
    public class DemoObj : PoolableBehaviour
    {
        public SpriteRenderer spriteRender;

        public Vector2 velocityMin;
        public Vector2 velocityMax;
        Vector2 velocity;

        public override void Copy(PoolableBehaviour prefab)
        {
            base.Copy(prefab);
            // The cast requires the prefab to be a DemoObj; any other PoolableBehaviour throws
            // InvalidCastException here.
            DemoObj demoObj = (DemoObj)prefab;
            velocityMin = demoObj.velocityMin;
            velocityMax = demoObj.velocityMax;
            spriteRender.sprite = demoObj.spriteRender.sprite;
            spriteRender.color = demoObj.spriteRender.color;
        }

        public override void OnCreated()
        {
            // Each axis is drawn on its own, so velocityMin (0, 1) and velocityMax (2, 3) give x
            // in [0, 2] and y in [1, 3].
            velocity = new Vector2(Random.Range(velocityMin.x, velocityMax.x), Random.Range(velocityMin.y, velocityMax.y));
        }

        void Update()
        {
            Vector3 pos = transform.position;
            // Moves by distance per second scaled by frame time and leaves z untouched.
            pos.x += velocity.x * Time.deltaTime;
            pos.y += velocity.y * Time.deltaTime;
            transform.position = pos;
        }
    }
}
