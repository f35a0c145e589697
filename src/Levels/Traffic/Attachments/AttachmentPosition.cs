/*
 * Tags a GameObject with an AttachmentSlot value and has no behaviour of its own.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic.Attachments
{
    public class AttachmentPosition : MonoBehaviour
    {
        public AttachmentSlot Slot;
    }
}
