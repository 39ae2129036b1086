using System.Collections.Generic;

/// <summary>
/// What a task needs, for UICompnent.RequireComponent: one RequireElement a requirement.
/// </summary>
public class RequireComponentData : IComponentData
{
	public enum Requirement
	{
		QUEUE,
		STEEL,
		ITEM,
	}

	/// <summary>
	/// One requirement: its kind, the amount needed, the item's internal id for ITEM, and whether
	/// the player's own amount is to be shown against it.
	/// </summary>
	public class RequireElement
	{
		public Requirement type;
		public float need;
		public int internalId;
		public bool showOwnMessage;

		public RequireElement(Requirement type, float need, int internalId, bool showOwnMessage)
		{
			this.type = type;
			this.need = need;
			this.internalId = internalId;
			this.showOwnMessage = showOwnMessage;
		}
	}

	public List<RequireElement> requirements;

	public RequireComponentData(List<RequireElement> requirements)
	{
		this.requirements = requirements;
	}
}
