/*
 * Draws a line in the immediate-mode GUI by stretching a one-pixel texture. The GUI matrix is
 * scaled to the line's length and width, then rotated about the start point; a 1×1 rect is drawn,
 * and the saved matrix and color are restored. The shorter overloads fill in GUI.contentColor and
 * a width of 1. The Rect overloads use the rect's top-left and bottom-right corners as endpoints.
 */
using UnityEngine;

public class Drawing {
	
	public static Texture2D lineTex;
	
	public static void DrawLine( Rect rect ) { DrawLine( rect, GUI.contentColor, 1.0f ); }
	public static void DrawLine( Rect rect, Color color ) { DrawLine( rect, color, 1.0f ); }
	public static void DrawLine( Rect rect, float width ) { DrawLine( rect, GUI.contentColor, width ); }
	public static void DrawLine( Rect rect, Color color, float width ) { DrawLine( new Vector2( rect.x, rect.y ), new Vector2( rect.x + rect.width, rect.y + rect.height ), color, width ); }
	public static void DrawLine( Vector2 pointA, Vector2 pointB ) { DrawLine( pointA, pointB, GUI.contentColor, 1.0f ); }
	public static void DrawLine( Vector2 pointA, Vector2 pointB, Color color ) { DrawLine( pointA, pointB, color, 1.0f ); }
	public static void DrawLine( Vector2 pointA, Vector2 pointB, float width ) { DrawLine( pointA, pointB, GUI.contentColor, width ); }
	/// <summary>
	/// Vector3.Angle is unsigned, 0 to 180, so the sign comes from comparing y; GUI y grows
	/// downward, so an end above the start needs a negative angle.
	/// </summary>
	public static void DrawLine( Vector2 pointA, Vector2 pointB, Color color, float width ){
	    // Save the current GUI matrix, since we're going to make changes to it.
	    Matrix4x4 matrix = GUI.matrix;
	
	    // Generate a single pixel texture if it doesn't exist
	    if (!lineTex) { lineTex = new Texture2D(1, 1); }
	
	    // Store current GUI color, so we can switch it back later,
	    // and set the GUI color to the color parameter
	    Color savedColor = GUI.color;
	    GUI.color = color;
	
	    // Determine the angle of the line.
	    float angle = Vector3.Angle(pointB - pointA, Vector2.right);
	
	    // Adjust angle based on the direction of the line.
	    if (pointA.y > pointB.y) { angle = -angle; }
	
	    // The pivot at y + 0.5 is the centre of the 1-pixel rect, so thickness grows evenly about
	    // that line; the rotation added next is applied after this scale, turning the stretched
	    // bar about pointA.
	    GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width),new Vector2(pointA.x, pointA.y + 0.5f));
	
	    // Rotate the matrix.
	    GUIUtility.RotateAroundPivot( angle, pointA);
	
	    // Draw the line.
	    GUI.DrawTexture(new Rect(pointA.x,pointA.y,1,1), lineTex);
	
	    // Restore the previous matrix.
	    GUI.matrix = matrix;
	
	    // Restore the previous color.
	    GUI.color = savedColor;
	}
}
