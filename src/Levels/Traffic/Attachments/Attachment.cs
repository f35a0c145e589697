/*
 * Describes a car attachment for one slot, with its display text, icon and store id. Awake caches
 * the joint, rigidbody, colliders and ability found in its children. When the store service is
 * active, Awake replaces Name and Description with those of the store item whose ID equals
 * StoreItemId. Breaking the joint destroys the ability, and the colliders can be switched off or
 * on as a group.
 */
using UnityEngine;

using Crossing.Services;
using Crossing.Levels.Traffic.Abilities;

namespace Crossing.Levels.Traffic.Attachments
{
	public class Attachment : MonoBehaviour
	{
		[Header("Setup")]
		public AttachmentSlot Slot;
		public string Name;
		public string Description;
		public Sprite Icon;

		[Header("Service")]
		public bool AvailableFromStart;
		public string StoreItemId;

		public StoreItem StoreItem;
		[HideInInspector]
		public Joint Joint;
		[HideInInspector]
		public Rigidbody Rigidbody;
		[HideInInspector]
		public Ability Ability;
		[HideInInspector]
		public Collider[] Colliders;

		private void Awake()
		{
			Joint = GetComponentInChildren<Joint>();
			Rigidbody = GetComponentInChildren<Rigidbody>();
			Colliders = GetComponentsInChildren<Collider>();
			Ability = GetComponentInChildren<Ability>();

			if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive())
			{
				var storeItems = ServiceManager.Instance.StoreService.GetStoreItems();

				StoreItem = storeItems.Find(i => i.ID == StoreItemId);
				// With no matching store item, the inspector Name and Description are kept.
				if (StoreItem != null)
				{
					Name = StoreItem.Name;
					Description = StoreItem.Description;
				}
			}
		}

		public void DisableColliders()
		{
			foreach (var collider in Colliders)
			{
				collider.enabled = false;
			}
		}

		public void EnableColliders()
		{
			foreach (var collider in Colliders)
			{
				collider.enabled = true;
			}
		}

		/// <summary>
		/// Unity sends this when a joint on this GameObject breaks. Destroying the Ability
		/// component stops its Update, so the ability can no longer be used.
		/// </summary>
		public virtual void OnJointBreak(float force)
		{
			Destroy(Ability);
		}
	}
}
