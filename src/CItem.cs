/*
 * Defines the base item, which holds its id, its tiles and its localized name and description.
 * Constructing an item with a real id registers it in the shared GItems list and id table. Init
 * builds the main sprite and the icon sprite, and creates an icon tile from the main tile when
 * none was given. Name and Desc are read lazily from a single localized string. Subclasses add
 * description text through GetAdditionalDesc and per-frame behaviour through OnUpdate and
 * OnDisplayHud.
 */
using UnityEngine;

public class CItem
{
	public ushort m_id;
	public int m_inventoryPos;
	public string m_locTextId;
	public string m_tileTextureName;
	public CTile m_tile;
	public CTile m_tileIcon;
	public string m_categoryId;
	public bool m_pickupDrawTileInsteadOfTileIcon;
	public int m_pickupDuration = 1800;
	
	string m_name;
	string m_desc;
	
	public CItem( ushort id, CTile tile, CTile tileIcon )
	{
		m_id = id;
		
		// The ushort.MaxValue id, used by None, keeps an item out of both registries.
		if( id == ushort.MaxValue )
			return;
		
		//Add
		GItems.m_itemsList.Add( this );
		// This is read after the Add, so the first registered item gets position 1.
		m_inventoryPos = GItems.m_itemsList.Count;
		// Pads the table with nulls so the id can index it directly, even when ids are not
		// contiguous.
		while( id >= GItems.m_itemsById.Count )
			GItems.m_itemsById.Add( null );
		if( GItems.m_itemsById[ id ] != null )
			Debug.LogError( "Error, item id " + id + "(" + m_name + ") duplicated\n" );
		
		GItems.m_itemsById[ id ] = this;
		
		//Tiles
		m_tile = tile;
		m_tileIcon = tileIcon;
	}
	
	public static readonly CItem None = new CItem( ushort.MaxValue, null, null );
	
	#region Strings
	
	public string Name { get { if( m_name == null ) RefreshStrings(); return m_name; } }
	public string Desc { get { if( m_desc == null ) RefreshStrings(); return m_desc; } }
	
	#endregion
	#region Init
	public virtual void Init()
	{
		if( m_tile != null )
			m_tile.CreateSprite( m_tileTextureName );
		
		//Texture name
		if( m_tileIcon != null && m_tileIcon.m_sprites == null && m_tileIcon.m_textureName == null )
			m_tileIcon.m_textureName = "items_icons";
		else if( m_tileIcon == null && m_tile != null )
		{
			// With no icon tile, the icon copies the main tile's cell and texture.
			m_tileIcon = new CTile( m_tile.m_tileIndex.x, m_tile.m_tileIndex.y, 1, m_tile.m_tileSize.x, m_tile.m_tileSize.y ) { m_textureName = m_tile.m_textureName };
		}
		
		//Icon
		if( m_tileIcon != null )
		{
			RefreshStrings();
			m_tileIcon.CreateSprite( m_tileIcon.m_textureName );
		}
	}
	
	public virtual void Reset()
	{
	}
	
	public virtual void OnUpdate()
	{
		//Virtual
	}
	
	public virtual void OnDisplayHud( SScreen screen )
	{
		//Virtual
	}
	
	internal void RefreshStrings( bool forceRegenDynamic = false )
	{
		//Analyse description
		string texts = SLoc.GetText( m_locTextId, true );
		// The text must split into exactly two parts, the name and then the description. Otherwise
		// a warning is logged and both fields stay null, so Name and Desc retry on every read.
		string[] strs = texts.Split( '|' );
		if( strs.Length != 2 )
			Debug.LogWarning( "Error in item " + m_id + " text : [" + texts + "]\n" );
		else
		{
			m_name = strs[ 0 ].Trim();
			m_desc = strs[ 1 ].Trim() + GetAdditionalDesc();
		}
	}

	protected virtual string GetAdditionalDesc()
	{
		//Virtual
		return string.Empty;
	}

	#endregion
}
