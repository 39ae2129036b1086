/*
 * Checks that EquipmentModel.MeshDetail parks an equipment SkinnedMeshRenderer, hidden, under the
 * hero. It then rebinds the mesh's root and bones to a body's bones, found by name at any depth.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The hero's model: equipment meshes rebound to the hero's skeleton by bone name.
	[Collection("PlayerLoop")]
	public class HeroTests
	{
		/// <summary>
		/// Builds a named empty child under parent, so a hierarchy reads as nested calls.
		/// </summary>
		static Transform Bone(string name, Transform parent)
		{
			Transform t = new GameObject(name).transform;
			t.parent = parent;
			return t;
		}

		[Fact]
		public void EquipmentMeshRebindsByBoneNamesAndKeepsItsBindingWhenABoneIsMissing()
		{
			SkinnedMeshRenderer skin = new GameObject("Sword").AddComponent<SkinnedMeshRenderer>();
			Transform prefabRoot = new GameObject("Bip001").transform;
			skin.rootBone = prefabRoot;
			skin.bones = new[] { Bone("Hand", prefabRoot), null };
			Transform hero = new GameObject("Hero").transform;

			EquipmentModel.MeshDetail detail = new EquipmentModel.MeshDetail(hero, skin);
			Assert.Same(hero, skin.transform.parent);
			Assert.False(skin.gameObject.activeSelf);

			Transform body = new GameObject("Body").transform;
			Transform root = Bone("Bip001", Bone("Pelvis", body));
			Transform hand = Bone("Hand", Bone("Spine", root));
			// Bip001 is two levels below body and Hand four. Both are found, and the null slot
			// stays null.
			Assert.True(detail.AssignBones(body));
			Assert.Same(root, skin.rootBone);
			Assert.Equal(new[] { hand, null }, skin.bones);

			Transform other = new GameObject("Other").transform;
			Bone("Bip001", other);
			// other has Bip001 but no Hand, so AssignBones returns false and the earlier binding
			// stays.
			Assert.False(detail.AssignBones(other));
			Assert.Same(root, skin.rootBone);
			Assert.Same(hand, skin.bones[0]);
		}
	}
}
