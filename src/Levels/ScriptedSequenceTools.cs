/*
 * Receives Animator animation events that script pedestrians during a sequence: saying lines,
 * looking at targets, and turning speaking on or off. It can also switch the camera position.
 * Pedestrians and transforms under this object are gathered once in Start. Event strings name
 * pedestrians by their Name field or their GameObject name, matched case-insensitively after
 * trimming, with several names separated by semicolons.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Crossing.Cameras;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;

namespace Crossing.Levels
{
    public class ScriptedSequenceTools : MonoBehaviour
    {
        private Animator animator;

        /// <summary>
        /// Filled in Start only, so pedestrians or transforms added under this object later are
        /// never found by the handlers.
        /// </summary>
        private List<Pedestrian> pedestrians = new List<Pedestrian>();
        private List<Transform> transforms = new List<Transform>();

        private void Start()
        {
            animator = GetComponent<Animator>();

            pedestrians.Clear();
            pedestrians.AddRange(GetComponentsInChildren<Pedestrian>());

            transforms.Clear();
            transforms.AddRange(GetComponentsInChildren<Transform>());
        }

        /// <summary>
        /// Expects a string parameter "name;lineId", with the event's float parameter as the
        /// duration. For example, "guard;line1" with 2.5 makes guard speak line1 with duration 2.5.
        /// Fields after the second are ignored.
        /// </summary>
        public void PedestrianSpeak(AnimationEvent e)
        {
            var parameters = e.stringParameter.Split(';');
            if (parameters.Length < 2)
            {
                Debug.LogError("Animation param length is wrong");
                return;
            }

            var pedestrianName = parameters[0].ToLowerInvariant().Trim();
            var lineId = parameters[1];
            var duration = e.floatParameter;

            // Checks both the Pedestrian's Name and its GameObject name, and the first match wins.
            // An unknown name is silently ignored.
            var pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant().Trim() == pedestrianName || p.name.ToLowerInvariant().Trim() == pedestrianName);
            if (!pedestrian)
            {
                return;
            }

            pedestrian.Speak(lineId, 0, true, duration);
        }

        /// <summary>
        /// Takes "a;b;target": every field except the last is a pedestrian to turn, and the last is
        /// what they look at. For example, "guard;clerk;player" makes both look at the player's
        /// car.
        /// </summary>
        public void PedestrianLookAt(string param)
        {
            var parameters = param.Split(';');
            if (parameters.Length < 2)
            {
                Debug.LogError("Animation param length is wrong");
                return;
            }

            var targetName = parameters[parameters.Length - 1].ToLowerInvariant().Trim();

            Transform target = null;
            // The words camera and player are reserved. With null, target stays null, so the
            // listed pedestrians have their override cleared. Any other word resolves first to a
            // pedestrian's head, then to any gathered transform with that name.
            if (targetName == "camera")
            {
                target = CrossingCamera.Instance.transform;
            }
            else if (targetName == "player")
            {
                target = PlayerCar.Instance.transform;
            }
            else if (targetName != "null")
            {
                var pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant().Trim() == targetName || p.name.ToLowerInvariant().Trim() == targetName);
                if (pedestrian)
                {
                    target = pedestrian.Head;
                }
                else
                {
                    // If nothing matches here either, target stays null and the listed pedestrians
                    // are cleared, just as with null.
                    target = transforms.Find(t => t && t.name.ToLowerInvariant().Trim() == targetName);
                }
            }

            for (var i = 0; i < parameters.Length - 1; i++)
            {
                var pedestrianName = parameters[i].ToLowerInvariant().Trim();
                var pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant().Trim() == pedestrianName || p.name.ToLowerInvariant().Trim() == pedestrianName);
                if (!pedestrian)
                {
                    continue;
                }

                pedestrian.LookAtOverride = target;
            }
        }

        /// <summary>
        /// An unknown name returns from the whole method, so later names are left unchanged; for
        /// example, "a;missing;b" turns speaking on for a only.
        /// </summary>
        public void PedestrianTurnOnSpeaking(AnimationEvent e)
        {
            var parameters = e.stringParameter.Split(';');
            foreach (var param in parameters)
            {
                var pedestrianNameLower = param.ToLowerInvariant().Trim();

                var pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant().Trim() == pedestrianNameLower || p.name.ToLowerInvariant().Trim() == pedestrianNameLower);
                if (!pedestrian)
                {
                    return;
                }

                pedestrian.Speaks = true;
            }
        }

        public void PedestrianTurnOffSpeaking(AnimationEvent e)
        {
            var parameters = e.stringParameter.Split(';');
            foreach (var param in parameters)
            {
                var pedestrianNameLower = param.ToLowerInvariant().Trim();

                var pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant().Trim() == pedestrianNameLower || p.name.ToLowerInvariant().Trim() == pedestrianNameLower);
                if (!pedestrian)
                {
                    return;
                }

                pedestrian.Speaks = false;
            }
        }

        public void ChangeCameraPosition(string positionName)
        {
            CrossingCamera.Instance.ChangePosition(positionName);
        }

        public void Empty()
        {

        }
    }
}
