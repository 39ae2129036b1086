/// <summary>
/// A doubly linked list of nodes that carry their own links, so a node is moved or removed
/// without a search and without allocating. The list is a ring around a sentinel node: GetFirst
/// is the node after the sentinel and GetEnd is the sentinel itself, so a walk runs
/// "for (cur = GetFirst(), end = GetEnd(); cur != end; cur = cur.m_Next)". A node belongs to at
/// most one list at a time.
/// </summary>
public class LinkedList
{
	public class Node
	{
		public Node m_Prev;
		public Node m_Next;
	}

	private Node m_Sentinel = new Node();

	public LinkedList()
	{
		m_Sentinel.m_Prev = m_Sentinel;
		m_Sentinel.m_Next = m_Sentinel;
	}

	public Node GetFirst()
	{
		return m_Sentinel.m_Next;
	}

	public Node GetEnd()
	{
		return m_Sentinel;
	}

	public bool IsEmpty()
	{
		return m_Sentinel.m_Next == m_Sentinel;
	}

	public void PushFront(Node node)
	{
		InsertAfter(m_Sentinel, node);
	}

	public void PushBack(Node node)
	{
		InsertAfter(m_Sentinel.m_Prev, node);
	}

	/// <summary>
	/// Null when the list is empty.
	/// </summary>
	public Node PopFront()
	{
		if (IsEmpty())
			return null;
		Node node = m_Sentinel.m_Next;
		Remove(node);
		return node;
	}

	public Node PopBack()
	{
		if (IsEmpty())
			return null;
		Node node = m_Sentinel.m_Prev;
		Remove(node);
		return node;
	}

	/// <summary>
	/// Unlinks the node; its links are cleared, so a walk must read m_Next before removing.
	/// </summary>
	public void Remove(Node node)
	{
		node.m_Prev.m_Next = node.m_Next;
		node.m_Next.m_Prev = node.m_Prev;
		node.m_Prev = null;
		node.m_Next = null;
	}

	private void InsertAfter(Node where, Node node)
	{
		node.m_Prev = where;
		node.m_Next = where.m_Next;
		where.m_Next.m_Prev = node;
		where.m_Next = node;
	}
}
