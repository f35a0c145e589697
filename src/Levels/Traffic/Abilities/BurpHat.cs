/*
 * Ability that shows a random line from Lines as a coloured chat bubble at Origin, falling back to
 * its own transform when Origin is unset. With no lines, activating still starts the cooldown but
 * shows nothing.
 */
using UnityEngine;

using Crossing.Effects;

namespace Crossing.Levels.Traffic.Abilities
{
    public class BurpHat : Ability
    {
        [Header("Burp Hat")]
        public Transform Origin;
        public Color Color = Color.red;
        public string[] Lines = new string[0];

        protected override void Start()
        {
            base.Start();

            if (!Origin)
            {
                Origin = transform;
            }
        }

        public override void Power()
        {
            if (Lines.Length <= 0)
            {
                return;
            }

            var line = Lines[Random.Range(0, Lines.Length)];
            EffectInterface.Instance.ChatDialog(Origin, line, Color);
        }
    }
}
