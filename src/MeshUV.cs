/*
 * Turns this object's mesh into a flat quad textured with one cell of an 8 by 8 texture atlas.
 * setUV stores the item name, looks up that item's column and row, and replaces the old mesh with
 * a new quad. It then scales and shifts the quad's full 0 to 1 UVs into that single cell. Start
 * runs setUV with the inspector's itemName, and other code can call it again to show a different
 * item.
 */
using UnityEngine;

public class MeshUV : MonoBehaviour
{
    // Textures are provided with 8 rows with 8 columns or 64 total items in the texture
    public int numxCols = 8;
    /// <summary>
    /// Both counts divide the 0 to 1 UV range into equal cells, so they must match the atlas layout
    /// the lookup table assumes.
    /// </summary>
    public int numyRows = 8;

    // Valid inputs are below.  Please just keep adding to the method below as you create new items
    // without taking into account the size of the texture used.  This method will calculate the location
    // within the texture for you.
    public string itemName = "none";

    /// <summary>
    /// These are the UV offsets of the chosen cell's lower-left corner; they are recomputed on each
    /// setUV call.
    /// </summary>
    private float xOffset;
    private float yOffset;
    /// <summary>
    /// These are 1-based atlas coordinates. The column counts from the left and the row counts from
    /// the top, and getTextureXY overwrites both.
    /// </summary>
    public int atlasXCol;
    public int atlasYRow;


    // Use this for initialization
    void Start()
    {
        setUV (itemName);

    }

	/// <summary>
	/// Rebuilds the whole mesh on each call instead of editing the existing one's UVs.
	/// </summary>
	public void setUV(string thename){ 
		
		itemName=thename;
		// The lookup must run before the offsets below, which read atlasXCol and atlasYRow.
		getTextureXY();

        
        // Size of each item in the texture on the x and y axis
        float xSize = 1.0f / numxCols;
        float ySize = 1.0f / numyRows;
        
        // Get rid of mesh for memory purposes
        Mesh theMesh = GetComponent<MeshFilter>().mesh;
        // The old mesh is cleared and destroyed before it is replaced, so repeated setUV calls do
        // not keep earlier meshes alive.
        theMesh.Clear();
        Destroy(theMesh);
        
        // Create a new mesh to generate the desired texture vertices to
        Mesh newMesh = new Mesh();
        
        // The four corners of a 2 by 2 square centred on the origin in the local XY plane:
        // top-right, bottom-right, top-left, bottom-left.
        Vector3[] vertices = new Vector3[]
		{ 
                new Vector3 (1, 1, 0), 
                new Vector3 (1, -1, 0),
                new Vector3 (-1, 1, 0), 
                new Vector3 (-1, -1, 0), 
		}; 
        
        // Each UV matches the vertex at the same index and covers the whole texture. The loop
        // below shrinks it to one cell.
        Vector2[] uvs = new Vector2[]
		{ 
                new Vector2 (1, 1), 
                new Vector2 (1, 0),
                new Vector2 (0, 1), 
                new Vector2 (0, 0),
            
		}; 
        
        // Two triangles over the four vertices form the quad. They share the edge from vertex 1 to
        // vertex 2.
        int[] triangles = new int[]
		{ 
                0, 1, 2, 
                2, 1, 3,
            
				
		}; 
        
        newMesh.vertices = vertices;
        newMesh.uv = uvs;
        newMesh.triangles = triangles;
        GetComponent<MeshFilter>().mesh = newMesh;
        
        // Column 1 gives an offset of 0. For example, column 3 with 8 columns gives 0.125 × 2 =
        // 0.25.
        xOffset = (xSize * (atlasXCol-1));
        // The row is flipped because UV y grows upward while rows count from the top. Row 2 of 8
        // gives 0.125 × (8 − 2) = 0.75, and row 8 gives 0.
        yOffset = (ySize * ((numyRows) - atlasYRow));

        
        Vector2[] tempUVs = newMesh.uv;
        for (int i = 0; i < tempUVs.Length; i++)
        {
            // Each corner is scaled to one cell and shifted to the cell's corner. For
            // hand-gunsniper (column 3, row 2), UV (1,1) becomes (0.125 + 0.25, 0.125 + 0.75) =
            // (0.375, 0.875), and UV (0,0) becomes (0.25, 0.75).
            tempUVs [i] = new Vector2 ((tempUVs [i].x / numxCols) + xOffset, (tempUVs [i].y / numyRows) + yOffset);
        }
        // The adjusted array is assigned back to the mesh so the new UVs take effect.
        newMesh.uv = tempUVs;

        newMesh.RecalculateNormals();
		
        return;
	}
    /// <summary>
    /// Maps itemName to an atlas cell. The switch has no default case, so an unlisted name leaves
    /// atlasXCol and atlasYRow as they were, whether from the inspector or from an earlier call.
    /// </summary>
    void getTextureXY()
	{
		//Values for clothing items and hand items can be modified in the switch statement below to
		//locate the item within the atlas/another texture
        switch(itemName)
        {
            // "none" and the empty string both select the last cell, at column 8, row 8.
            case "none":
                atlasXCol = 8;
                atlasYRow = 8; 
                break;

            case "":
                atlasXCol = 8;
                atlasYRow = 8; 
                break;
            case "hand-gunsniper":
                atlasXCol = 3;
                atlasYRow = 2;  
                break;

            // Uses the same cell as hand-gunsniper, so both items show the same picture.
            case "hand-gunm24":
                atlasXCol = 3;
                atlasYRow = 2; 
                break;

            case "hand-guncarbine":
                atlasXCol = 2;
                atlasYRow = 2; 
                break;

            case "hand-hatchet":
                atlasXCol = 8;
                atlasYRow = 2;  
                break;

            case "head-toque":
                atlasXCol = 1;
                atlasYRow = 2; 
                break;
                
            case "head-armyhelmet":
                atlasXCol = 4;
                atlasYRow = 2; 
                break;

            case "legs-zespy":
                atlasXCol = 1;
                atlasYRow = 3; 
                break;
            
            case "face-turban":
                atlasXCol = 2;
                atlasYRow = 2; 
                break;

            case "tops-firemancoat":
                atlasXCol = 6;
                atlasYRow = 1; 
                break;
            
            // Uses the same cell as tops-firemancoat.
            case "tops-armycoat":
                atlasXCol = 6;
                atlasYRow = 1; 
                break;

            case "tops-tshirt":
                atlasXCol = 2;
                atlasYRow = 1; 
                break;
            
            case "tops-suit":
                atlasXCol = 1;
                atlasYRow = 1; 
                break;
                               
            case "tops-tacshirt":
                atlasXCol = 2;
                atlasYRow = 4; 
                break;
                                              
            case "head-cowboyhat":
                atlasXCol = 8;
                atlasYRow = 1; 
                break;
                              
            case "face-gasmask":
                atlasXCol = 1;
                atlasYRow = 4; 
                break;
                               
            case "feet-armyboots":
                atlasXCol = 5;
                atlasYRow = 2; 
                break;
                               
            case "legs-jeans":
                atlasXCol = 7;
                atlasYRow = 1; 
                break;
                
            case "legs-tacpants":
                atlasXCol = 4;
                atlasYRow = 1; 
                break;
            // Uses the same cell as feet-armyboots.
            case "feet-runners":
                atlasXCol = 5;
                atlasYRow = 2; 
                break;
                
            case "head-booniehat":
                atlasXCol = 3;
                atlasYRow = 1; 
                break;
                
            case "tops-buttonuphaw":
                atlasXCol = 5;
                atlasYRow = 1; 
                break;
                              
            case "tops-hoodie":
                atlasXCol = 7;
                atlasYRow = 2; 
                break;
                
            // Uses the same cell as head-toque.
            case "face-raybans":
                atlasXCol = 1;
                atlasYRow = 2; 
                break;
                
            case "feet-loafers":
                atlasXCol = 6;
                atlasYRow = 2; 
                break;
                
            case "hand-wrench":
                atlasXCol = 1;
                atlasYRow = 3; 
                break;
                
            case "hand-pipe":
                atlasXCol = 2;
                atlasYRow = 3; 
                break;
                
            case "hand-crowbar":
                atlasXCol = 3;
                atlasYRow = 3; 
                break;
                
            case "food-chips":
                atlasXCol = 4;
                atlasYRow = 3; 
                break;
                
            case "food-soda":
                atlasXCol = 5;
                atlasYRow = 3; 
                break;
                
            case "food-soup":
                atlasXCol = 6;
                atlasYRow = 3; 
                break;
                
            // This is the only entry on row 8, next to the cell used for "none".
            case "food-meatsm":
                atlasXCol = 2;
                atlasYRow = 8; 
                break;
                
            case "food-orange":
                atlasXCol = 7;
                atlasYRow = 3; 
                break;
                
            case "meds-bandage":
                atlasXCol = 8;
                atlasYRow = 3; 
                break;

            case "hand-gunautosniper":
                atlasXCol = 4;
                atlasYRow = 4; 
                break;

            case "head-baseballcap":
                atlasXCol = 2;
                atlasYRow = 5; 
                break;
                
            case "face-aviators":
                atlasXCol = 1;
                atlasYRow = 5; 
                break;

            case "face-bandana":
                atlasXCol = 3;
                atlasYRow = 5; 
                break;
                
            case "face-anonmaskbandana":
                atlasXCol = 3;
                atlasYRow = 4; 
                break;
                
            case "feet-beigeworkboots":
                atlasXCol = 8;
                atlasYRow = 4; 
                break;
                
            case "tops-leatherjacket":
                atlasXCol = 7;
                atlasYRow = 4; 
                break;
                
            // Uses the same cell as tops-buttonuphaw.
            case "tops-checkshirt":
                atlasXCol = 5;
                atlasYRow = 1; 
                break;
                
            case "legs-bluejeans":
                atlasXCol = 6;
                atlasYRow = 4; 
                break;
                
            case "legs-greencargo":
                atlasXCol = 5;
                atlasYRow = 4; 
                break;
                
        }
	}

}
