/*
 * Draws a translate gizmo of three coloured axis arrows around the object with immediate-mode GL
 * and lets the mouse drag the object along one axis or across one plane. Each OnRenderObject call
 * casts the mouse ray onto three planes through the object, converts each hit into the gizmo's
 * local space, and picks the first handle the hit falls on. While the left button stays held, that
 * handle stays picked and the object moves by the hit's offset from where it was grabbed. A
 * SnappingUnits component on the same object snaps the position every call and finalises it when a
 * drag ends.
 */
using UnityEngine;


	public class TransformGizmos : MonoBehaviour {
		
		/// <summary>
		/// Handle currently hovered or dragged. NONE means no handle is picked, so the pick checks
		/// in OnRenderObject may run.
		/// </summary>
		public MOVETYPE SelectedType;
		private Material lineMaterial;
		
		private Color selX;
		private Color selY;
		private Color selZ;
		
		private Color panY;
		private Color panX;
		private Color panZ;
		
		public Color SelectedColor = new Color(1,1,0,0.5f);
		/// <summary>
		/// Pick tolerance in local units around an axis line, e.g. |z| &lt; 0.1 for the X handle.
		/// The Z2 and Y2 picks scale it by Spread.
		/// </summary>
		private float SelectedSencsitivity = 0.1f;
		
		public float Spread = 6;
		public float SpreadArrows = 6;
		
		/// <summary>
		/// Unit scale, so the gizmo matrix ignores the object's own scale and arrows keep their
		/// length.
		/// </summary>
		private Vector3 matScal = Vector3.one;
		
		/// <summary>
		/// Local-space hit point at the moment a handle was picked. Drags are measured from it.
		/// </summary>
		private Vector3 MouseDown = Vector3.zero;
		private Vector3 Drag = Vector3.zero;
		
		private Plane planeXZ;
		private Plane planeYZ;
		private Plane planeXY;
		
		private Matrix4x4 locklocalToWorldMatrix;
		private Matrix4x4 rotationMatrix;
		
		public enum MOVETYPE{
			NONE = 0,
			X = 1,
			X2 = 2,
			Y = 3,
			Y2 = 4,
			Z = 5,
			Z2 = 6,
			XZ = 7,
			YZ = 8,
			XY = 9,
		}
		
		public bool TransformationOption;
		public Color LineColor = default(Color);
		private Bounds ColliderBounds;
		private SnappingUnits oThisSnappingUnits;
		
		#region Runtime funtions
		void Awake(){
			SetMaterial();
			// Seeds the matrix used to turn ray hits into local space before the first
			// RenderGizmos call refreshes it.
			rotationMatrix = Matrix4x4.TRS(transform.position, transform.localRotation, matScal);
			locklocalToWorldMatrix = rotationMatrix;
			
			// Must exist, since OnRenderObject calls SnapToGrid and FinalisePosition on it
			// unguarded.
			oThisSnappingUnits = GetComponent<SnappingUnits>();
		}
		
		
		
		
		void SetMaterial(){
			// Built-in ShaderLab source: alpha blending, no depth writes and no culling. Vertex
			// colours are bound, so GL.Color decides each line's colour.
			lineMaterial = new Material("Shader \"Lines/Colored Blended\" " +
			                            "{ " +
			                            "SubShader " +
			                            "{" +
			                            " Pass " +
			                            "{ " +
			                            " Blend SrcAlpha OneMinusSrcAlpha " +
			                            " ZWrite Off Cull Off Fog { Mode Off } " +
			                            " BindChannels { " +
			                            " Bind \"vertex\", vertex Bind \"color\", color "+
			                            "} " +
			                            "} " +
			                            "} " +
			                            "}" );
			
			// Keeps the generated material and shader out of the hierarchy and out of saved
			// scenes.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
		
		public void TurnOffGizmos()
		{
			TransformationOption = false;
		}
		
		public void TurnOnTransformationOptionGizmo()
		{
			TransformationOption = true;
		}
		
		
		/// <summary>
		/// Restores the default red, green and blue handle colours, undoing the SelectedColor
		/// highlight.
		/// </summary>
		void NothingSelected(){
			panY = Color.green;
			panX = Color.red;
			panZ = Color.blue;
			
			selX = Color.red;
			selY = Color.green;
			selZ = Color.blue;
		}
		
		/// <summary>
		/// Runs once per camera render, so picking and dragging happen here rather than in Update.
		/// </summary>
		void OnRenderObject () {
			
			if(SelectedType == MOVETYPE.NONE)
				NothingSelected();
			
			//Only update the rendering of the gizmo if we are not dragging
			if(!Input.GetMouseButton(0))
			{
				
				// Draws with the colours from the previous pass. A pick made while the button is
				// up is then cleared, so the highlight follows the hover until the button is
				// pressed.
				RenderGizmos();
				if(SelectedType != MOVETYPE.NONE){
					
					//Make sure nothing gets selected
					SelectedType = MOVETYPE.NONE;
					// Ends the previous pick. With the button held this block is skipped, so the
					// pick survives for the whole drag.
					oThisSnappingUnits.FinalisePosition(true);
				}
			}
			
			
			
			//Rearrange all working tools
			planeXZ.SetNormalAndPosition(transform.up, transform.position);
			// The planes are rebuilt at the current position every call, so they follow the object
			// as it moves.
			planeXY.SetNormalAndPosition(transform.forward, transform.position);
			planeYZ.SetNormalAndPosition(transform.right, transform.position);
			
			float rayDistance;
			Ray ray =  Camera.main.ScreenPointToRay(Input.mousePosition);
			
			planeXZ.Raycast(ray, out rayDistance);
			Vector3 planePos = ray.GetPoint(rayDistance);
			// rotationMatrix was last set in RenderGizmos to the object's position and rotation,
			// so planePos is relative to the gizmo origin. Example: grab X at x = 2 and the hit
			// moves to x = 2.5; Drag is 0.5 and the object moves 0.5 along transform.right. The
			// next call finds the hit back near x = 2, so the grab point stays under the cursor.
			planePos = rotationMatrix.inverse.MultiplyPoint(planePos);
			
			if(TransformationOption == true){
				// Plane square of side 0.3 × Spread, which is 1.8 units with the default 6. It is
				// checked before the X and Z arrows, so it wins where they overlap.
				if(SelectedType == MOVETYPE.NONE && planePos.x > 0 && planePos.x <= 0.3f * Spread && planePos.z > 0 && planePos.z <= 0.3f*Spread) {
					panY = SelectedColor;
					SelectedType =  MOVETYPE.XZ;
					MouseDown = planePos;
				}
				
				if(SelectedType == MOVETYPE.XZ) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						// Zeroing the off-plane component keeps the move within the plane.
						// localRotation turns the local delta back into a world offset.
						Drag.y = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
				
				//*************************************** Handle all the X axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.x > 0&&planePos.x<=Spread&& Mathf.Abs(planePos.z)<SelectedSencsitivity) {
					selX = SelectedColor;
					SelectedType =  MOVETYPE.X;
					MouseDown = planePos;
				}
				
				if(SelectedType == MOVETYPE.X) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.y = 0;
						Drag.z = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
				
				//*************************************** Handle all the Z axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.z > 0&&planePos.z<=Spread&& Mathf.Abs(planePos.x)<SelectedSencsitivity) {
					selZ = SelectedColor;
					SelectedType =  MOVETYPE.Z;
					MouseDown = planePos;
				}
				
				if(SelectedType == MOVETYPE.Z) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.y = 0;
						Drag.x = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
			}
			
			
			
			
			
			
			
			//Handle X Y
			rayDistance = 0f;
			Ray rayXY =  Camera.main.ScreenPointToRay(Input.mousePosition);
			
			// The same mouse ray is tested against the plane facing forward, giving the XY square,
			// a second X pick (X2) and the Y pick.
			planeXY.Raycast(rayXY, out rayDistance);
			planePos = rayXY.GetPoint(rayDistance);
			planePos = rotationMatrix.inverse.MultiplyPoint(planePos);
			
			
			
			if(TransformationOption == true){
				if(SelectedType == MOVETYPE.NONE && planePos.x > 0 && planePos.x <= 0.3f * Spread && planePos.y > 0 && planePos.y <= 0.3f*Spread) {
					panZ = SelectedColor;
					SelectedType =  MOVETYPE.XY;
					MouseDown = planePos;
				}
				
				
				if(SelectedType == MOVETYPE.XY) {
					// Unlike the axis drags, this plane drag applies even when the mouse has not
					// moved.
					Drag = planePos - MouseDown;
					
					Drag.z = 0;
					transform.position+=(transform.localRotation*Drag);
				}
				
				//*************************************** Handle all the X axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.x > 0 && planePos.x<=Spread && Mathf.Abs(planePos.y)<SelectedSencsitivity) {
					selX = SelectedColor;
					SelectedType =  MOVETYPE.X2;
					MouseDown = planePos;
				}
				
				if(SelectedType == MOVETYPE.X2) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.y = 0;
						Drag.z = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
				
				//*************************************** Handle all the Y axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.y > 0 && planePos.y<=Spread && Mathf.Abs(planePos.x)<SelectedSencsitivity) {
					selY = SelectedColor;
					SelectedType =  MOVETYPE.Y;
					MouseDown = planePos;
				}
				
				if(SelectedType == MOVETYPE.Y) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.z = 0;
						Drag.x = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
			}
			
			
			
			
			
			
			
			//Handle Y Z
			rayDistance = 0f;
			Ray rayYZ =  Camera.main.ScreenPointToRay(Input.mousePosition);
			
			//Update the working tool
			planeYZ.Raycast(rayYZ, out rayDistance);
			planePos = rayYZ.GetPoint(rayDistance);
			planePos = rotationMatrix.inverse.MultiplyPoint(planePos);
			
			//Check to make sure the user has selected the correct line
			if(TransformationOption == true){
				//Handle selecting the panel
				if(SelectedType == MOVETYPE.NONE && planePos.z > 0 && planePos.z <= 0.3f * Spread && planePos.y > 0 && planePos.y <= 0.3f*Spread) {
					panX = SelectedColor;
					SelectedType =  MOVETYPE.YZ;
					MouseDown = planePos;
				}
				
				
				if(SelectedType == MOVETYPE.YZ) {
					Drag = planePos - MouseDown;
					
					Drag.x = 0;
					transform.position+=(transform.localRotation*Drag);
				}
				
				//*************************************** Handle all the Z axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.z > 0 && planePos.z<=Spread && Mathf.Abs(planePos.y)<SelectedSencsitivity*Spread) {
					selZ = SelectedColor;
					SelectedType =  MOVETYPE.Z2;
					MouseDown = planePos;
				}
				
				//Handle dragging
				if(SelectedType == MOVETYPE.Z2) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.y = 0;
						Drag.x = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
				
				//*************************************** Handle all the Y axis gizmo stuffs
				if(SelectedType == MOVETYPE.NONE && planePos.y > 0 && planePos.y<=Spread && Mathf.Abs(planePos.z)<SelectedSencsitivity*Spread) {
					selY = SelectedColor;
					SelectedType =  MOVETYPE.Y2;
					MouseDown = planePos;
				}
				
				//Handle dragging
				if(SelectedType == MOVETYPE.Y2) {
					if( Input.GetAxis("Mouse X")!=0 || Input.GetAxis("Mouse Y")!=0) {
						Drag = planePos - MouseDown;
						
						Drag.z = 0;
						Drag.x = 0;
						transform.position+=(transform.localRotation*Drag);
					}
				}
			}
			
			// Snaps after any drag in this call, before the gizmo is drawn at the resulting
			// position.
			oThisSnappingUnits.SnapToGrid();
			
			RenderGizmos();
		}
		#endregion
		
		#region Render Gizmos
		/// <summary>
		/// Draws the three arrows in the object's local frame. The matrix it stores is also what
		/// OnRenderObject inverts to map ray hits.
		/// </summary>
		void RenderGizmos(){
			GL.PushMatrix();
			rotationMatrix = transform.localToWorldMatrix;
			// Position and rotation with unit scale. This overrides the assignment above.
			rotationMatrix = Matrix4x4.TRS(transform.position, transform.localRotation, matScal);
			GL.MultMatrix(rotationMatrix);
			lineMaterial.SetPass( 0 );
			
			if(TransformationOption == true){			
				DrawAxis( Vector3.right * Spread,Vector3.up, Vector3.forward, 0.04f * SpreadArrows, 0.45f, selX);
				DrawAxis( Vector3.up * Spread, Vector3.right, Vector3.forward, 0.04f * SpreadArrows, 0.45f, selY);
				DrawAxis( Vector3.forward * Spread, Vector3.right, Vector3.up , 0.04f * SpreadArrows, 0.45f, selZ);
			}
			
			GL.PopMatrix();
		}
		#endregion
		
		
		#region Render GL
		/// <summary>
		/// Draws a line from the origin to axis, then a cone of triangles whose base ring lies in
		/// the axisU/axisV plane. With defaults, coneSize is 0.24, so the ring radius is 0.48 at
		/// 0.45 × 6 = 2.7 units out, and the tip is at 6.
		/// </summary>
		void DrawAxis(Vector3 axis, Vector3 axisU, Vector3 axisV, float coneSize, float coneBase, Color col){
			GL.Begin( GL.LINES );
			GL.Color(col);
			GL.Vertex3( 0, 0, 0 );
			GL.Vertex( axis );
			GL.End();
			
			GL.Begin( GL.TRIANGLES );
			GL.Color(col);
			// Steps of π/10 (18°). i runs 0 to 30, giving 31 triangles, so the ring goes past a
			// full turn after 20 and overlaps itself.
			for( int i = 0; i <= 30; ++i ) {
				Vector3 rimPoint = axisU * Mathf.Cos(Mathf.PI / 10f * i ) * coneSize * 2 + axisV * Mathf.Sin(Mathf.PI / 10f * i ) * coneSize * 2 + axis * coneBase;
				GL.Vertex(rimPoint);
				
				rimPoint = axisU * Mathf.Cos(Mathf.PI / 10f * ( i + 1 ) ) * coneSize * 2 + axisV * Mathf.Sin(Mathf.PI / 10f * ( i + 1 ) ) * coneSize * 2 + axis * coneBase;
				GL.Vertex(rimPoint);
				
				GL.Vertex(axis);
			}
			GL.End();
		}
		
		/// <summary>
		/// Outlines a square of side size, spanning from the origin to axisU × size and axisV ×
		/// size. poly[0] keeps its default value, the origin.
		/// </summary>
		void DrawQuad(float size, bool bSelected, Vector3 axisU, Vector3 axisV, Color col){
			Vector3[] poly = new Vector3[4];
			poly[1] = axisU * size;
			poly[2] = (axisU + axisV) * size;
			poly[3] = axisV * size;
			
			GL.Begin(GL.QUADS);
			// The colour is drawn at 15% opacity, or plain white when selected.
			col.a = 0.15f;
			if( bSelected == false)
			{
				GL.Color(col);
			}
			else
			{
				GL.Color(Color.white);
			}
			
			GL.End();
			
			GL.Begin(GL.LINES);
			col.a = 0.15f;
			if( bSelected == false)
			{
				GL.Color(col);
			}
			else
			{
				GL.Color(Color.white);
			}
			GL.Vertex(poly[0]);
			GL.Vertex(poly[1]);
			
			GL.Vertex(poly[1]);
			GL.Vertex(poly[2]);
			
			GL.Vertex(poly[2]);
			GL.Vertex(poly[3]);
			
			GL.Vertex(poly[3]);
			GL.Vertex(poly[0]);
			
			GL.End();
		}
		#endregion
	}//end class TransformGizmos
