/*
 * Tracks which map blocks are loaded, keeping them in a linked list ordered from most to least
 * recently used, and asks the server to enter or leave blocks. Each pass calls Begin, then
 * SortOrRequest for each point of interest, then End. Begin drops stale requests and zeroes the
 * hit count. SortOrRequest moves a block that is already loaded to the front and counts a hit, or
 * queues an ENTER request. End evicts nodes from the back until only the hit count remains,
 * queuing LEAVE requests, and sends everything in one hub message. GenerateRequest adds nodes for
 * entered blocks at once in a loading state, and OnEnterKingdomBlock ends loading when the reply
 * arrives.
 */
using UnityEngine;
using System;
using System.Collections;

#region BlockAgent
public class BlockAgent
{
	#region Constructor
	public BlockAgent()
	{
		// Every request built by End is sent through this port.
		m_HubPort = MessageHub.inst.GetPortByAction( "Map:enterKingdomBlock" );
	}

    public void Dispose()
    {
		// Disposes the block data held by every loaded node.
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
			node.m_Block.Dispose();
		}
    }
	#endregion

	#region BlockList Operator
	public void Begin()
	{
		// Requests still queued from an earlier pass are logged as warnings and returned to the
		// pool rather than sent.
		while(!m_RequestList.IsEmpty())
		{
			BlockRequest request = m_RequestList.PopFront() as BlockRequest;
			D.warn( "[BlockAgent]Begin: KXY = " + request.KXY + ", Type = " + request.Type );
			m_RequestPool.Release(request);
		}

		m_HitCount = 0;
	}

	public bool NeedRequest(Vector3 pixelPosition)
	{
		// A K of zero or less marks a point outside any kingdom, and such a point never needs a
		// request.
		Coordinate KXY = PVPMapData.ConvertPixelPositionToTileKXY( pixelPosition );
		if( KXY.K > 0 )
		{
			return !HitPoint(KXY);
		}

		return false;
	}

	public bool HitPoint(Coordinate KXY)
	{
        BlockNode node = GetBlockNodeAt(KXY);
        return null != node;
	}

	public void SortOrRequest(Vector3 pixelPosition)
	{
		Coordinate KXY = PVPMapData.ConvertPixelPositionToTileKXY(pixelPosition);
		SortOrRequest( KXY );
	}

    private void SortOrRequest( Coordinate KXY )
    {
		if( KXY.K > 0 )
		{
			BlockNode node = GetBlockNodeAt(KXY);
			if(null != node)
			{
				// Moves the hit node to the front so the nodes hit in this pass gather at the head
				// of the list, which is the part End keeps.
				m_UsedNodeList.Remove( node );
				m_UsedNodeList.PushFront(node);
				m_HitCount++;
			}
			else
			{
				// The tile is in no loaded block, so an ENTER request is queued. Its node is
				// created later, in GenerateRequest.
				BlockRequest request = m_RequestPool.Allocate();
				request.KXY  = KXY;
				request.Type = RequestType.ENTER;
				m_RequestList.PushBack(request);
			}
		}
    }

	public void End()
	{
		// Drops least recently used nodes from the back until the count matches the hits of this
		// pass. For example, with 5 used nodes and 3 hits, the last 2 are popped, each queues a
		// LEAVE request for its origin, and each is disposed and returned to the pool.
		while(m_UsedNodeCount > m_HitCount)
		{
			BlockNode node = m_UsedNodeList.PopBack() as BlockNode;
			BlockRequest request = m_RequestPool.Allocate();
			request.KXY = node.m_Block.Origin;
			request.Type = RequestType.LEAVE;
			m_RequestList.PushBack(request);
			node.m_Block.Dispose();
			m_NodePool.Release( node );
			m_UsedNodeCount--;
		}

		if(!m_RequestList.IsEmpty())
		{
            // The request callback fires before the send, and only when there is something to
            // send.
            if (null != onRequestKingdomBlock)
                onRequestKingdomBlock();
            m_HubPort.SendLoader( GenerateRequest(), OnEnterKingdomBlock, true, true );
        }
	}

    private void OnEnterKingdomBlock( bool ret, object data )
    {		
		// On the server reply, every loaded block leaves its loading state, including blocks
		// loaded earlier, and then the enter callback fires.
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
                node.m_Block.EndLoading();
		}

		if (null != onEnterKingdomBlock)
			onEnterKingdomBlock();
    }

	public void UpdateViewport(Rect viewport)
    {
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
            node.m_Block.UpdateViewport(viewport);
		}
    }

    public void CullAndShow()
    {
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
            node.m_Block.CullAndShow();
		}
    }

    public void UpdateUI()
    {
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd() ;cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
            node.m_Block.UpdateUI();
		}
    }

    private BlockNode GetBlockNodeAt(Coordinate location)
    {
        return GetBlockNodeAt(location.K, location.X, location.Y);
    }

    private BlockNode GetBlockNodeAt(int k, int x, int y)
    {
		// A linear scan that returns the first loaded block containing the point, or null.
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
			if(node.m_Block.ContainsPoint(k, x, y))
			{
				return node;
			}
		}

		return null;
    }

    private BlockNode GetBlockNodeByID(int kingdomID, int blockID)
    {
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode node = cur as BlockNode;
            BlockData data = node.m_Block;
            if (data.KingdomID == kingdomID && data.BlockID == blockID)
            {
                return node;
            }
		}

		return null;
    }

	public BlockData GetBlockAt(Coordinate location)
	{
		BlockNode node = GetBlockNodeAt(location);
		return (null != node ? node.m_Block : null);
	}

    public BlockData GetBlockAt(int k, int x, int y)
    {
        BlockNode node = GetBlockNodeAt(k, x, y);
        return (null != node ? node.m_Block : null);
    }

    public TileData GetSingleNearFarm(Coordinate location)
    {
		BlockNode node = GetBlockNodeAt(location);
		if(null != node)
		{
			// Moves the block holding the location to the front so that its farm is found first.
			// The scan then returns the first non-null result from any block.
			m_UsedNodeList.Remove( node );
			m_UsedNodeList.PushFront(node);
		}
        TileData tile = null;
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode curNode = cur as BlockNode;
            BlockData block = curNode.m_Block;
			tile = block.GetSingleNearFarm(location);
			if(null != tile)
			{
				break;
			}
		}
        
        return tile;
    }

	public TileData GetNearEmptyTileForCity(Coordinate location)
	{
		BlockNode node = GetBlockNodeAt(location);
		if(null != node)
		{
			m_UsedNodeList.Remove( node );
			m_UsedNodeList.PushFront(node);
		}
		// Every loaded block proposes a tile, and the one with the smallest squared world distance
		// to the location wins. It returns null when no block has one.
		WorldCoordinate targetWorldCoordinate = PVPMapData.ConvertTileKXYToWorldCoordinate( location );
		TileData nearestTile = null;
		float distance = float.MaxValue;
		for(LinkedList.Node cur = m_UsedNodeList.GetFirst(),end = m_UsedNodeList.GetEnd();cur != end;cur = cur.m_Next)
		{
			BlockNode curNode = cur as BlockNode;
			BlockData block = curNode.m_Block;
			TileData tile = block.GetNearEmptyTileForCity(location);
			if(null == tile)
			{
				continue;
			}
			WorldCoordinate tileWorldCoordinate = PVPMapData.ConvertTileKXYToWorldCoordinate( tile.Location );
			float disSquare = WorldCoordinate.DistanceSquared( targetWorldCoordinate, tileWorldCoordinate );
			if( disSquare < distance )
			{
				nearestTile = tile;
				distance = disSquare;
			}
		}
		return nearestTile;
	}

    private Hashtable GenerateRequest()
    {
		Hashtable request = new Hashtable();
		ArrayList leaveArray = new ArrayList();
		ArrayList enterArray = new ArrayList();
		while(!m_RequestList.IsEmpty())
        {
			BlockRequest r = m_RequestList.PopFront() as BlockRequest;
			ArrayList pm = GenerateBlockParameter(r.KXY);
			m_RequestPool.Release(r);
            if (r.Type == RequestType.ENTER)
            {
                // A node for an entered block is added and marked as loading right away, before
                // the server answers, so later HitPoint calls treat that block as present.
                BlockNode node = m_NodePool.Allocate();
				node.m_Block.Reset( r.KXY );
				node.m_Block.BeginLoading();
				m_UsedNodeList.PushFront(node);
				m_UsedNodeCount++;
				enterArray.Add(pm);
			}
            else
            {
				leaveArray.Add(pm);
			}
		}
		// The message carries two lists of [kingdom, blockID] pairs under the keys leave and
		// enter, plus the player's city id.
		request["leave"] = leaveArray;
		request["enter"] = enterArray;
		request["city_id"] = PlayerData.inst.cityId;
		return request;
    }

	private ArrayList GenerateBlockParameter(Coordinate location)
    {
        // Gives a two-item list of K and the block ID computed from X and Y, or null when K is not
        // positive.
        if (location.K > 0)
        {
            ArrayList pm = new ArrayList();
            pm.Add(location.K);
            int bid = BlockData.CalculateBlockID(location.X, location.Y);
            pm.Add(bid);
            return pm;
        }

        return null;
    }
	#endregion

	#region Data

	public Action onEnterKingdomBlock;
    public Action onRequestKingdomBlock;

	/// <summary>
	/// How many nodes are in m_UsedNodeList. End compares it with m_HitCount to decide how many to
	/// evict.
	/// </summary>
	int m_UsedNodeCount;
	int m_HitCount;

	LinkedList m_UsedNodeList = new LinkedList();
	LinkedList m_RequestList = new LinkedList();
	ObjectPool<BlockRequest> m_RequestPool = new ObjectPool<BlockRequest>();
	ObjectPool<BlockNode> m_NodePool = new ObjectPool<BlockNode>();

	enum RequestType
	{
		LEAVE,
		ENTER,
	};

	class BlockRequest : LinkedList.Node
	{
		public Coordinate KXY;
		public RequestType Type;
	};

	class BlockNode : LinkedList.Node
	{
		public BlockData m_Block = new BlockData();
	};

	HubPort m_HubPort;
	#endregion
};
#endregion
