/*
 * Builds one mesh of skid-mark strips from a ring buffer of sections. AddSkidMark stores each
 * section in slot numMarks % maxMarks and links it to the previous section of the same mark,
 * through the index the caller got back from the last call. LateUpdate rebuilds the whole mesh,
 * one quad per linked pair, but only on frames when a section was added.
 */
using UnityEngine;

public class Skidmarks : MonoBehaviour {

	/// <summary>
	/// One point of a strip: its centre, surface normal, edge vertices, tangent and alpha, plus the
	/// index of the previous point, or -1 for a mark's first point.
	/// </summary>
	private class markSection {
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		public Vector4 tangent = Vector4.zero;
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
		public float intensity;
		public int lastIndex;
	}

		
	public	int maxMarks = 1024; //Number of sections kept; older ones are overwritten
	public	float markWidth = 0.275f; //Width of the marking strip
	public	float groundOffset = 0.02f; //Distance of marking over ground, for avoiding Z-fighting
	public	float minDistance = 0.1f;
		
	private int indexShift;
	private int numMarks;
	private markSection[] skidmarks;
	private bool updated;
		
	void Awake() {
		// Section positions go into the mesh as vertices unchanged, so the object is kept at the
		// origin with unit scale.
		transform.position = Vector3.zero;
		transform.localScale = new Vector3(1,1,1);
		skidmarks = new markSection[maxMarks];
		for (int i = 0 ; i < maxMarks ; i++) {
			skidmarks[i] = new markSection();
		}
		if (GetComponent<MeshFilter>().mesh == null) { //Manually make a new mesh if not done in editor
			GetComponent<MeshFilter>().mesh = new Mesh();
		}
	}
		
	//Adds skidmarking section, returns section index
	//Pass lastIndex -1 to start a new mark
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex) {
		//Check for excessive intensity
		if (intensity>1) {
			intensity = 1;
		}
			
		//Check for negative intensity
		if (intensity < 0) return -1;
			
		//Add section
		markSection section = skidmarks[numMarks%maxMarks];
		// A negative intensity has already returned -1 without storing anything, so the caller's
		// next call starts a new mark.
		section.pos = pos+normal*groundOffset;
		section.normal = normal;
		section.intensity = intensity;
		section.lastIndex = lastIndex;
		if (lastIndex != -1) {
			markSection lastSection = skidmarks[lastIndex%maxMarks];
				
			//Calculate section tangent and vectices
			Vector3 dir = section.pos-lastSection.pos;
			// The edge direction is perpendicular to both the travel direction and the normal.
			// Each edge sits half of markWidth out, which is 0.1375 with the default width.
			Vector3 tangentDir = Vector3.Cross(dir,normal).normalized;
			section.posl = section.pos+tangentDir*(markWidth*0.5f);
			section.posr = section.pos-tangentDir*(markWidth*0.5f);
			section.tangent = new Vector4(tangentDir.x,tangentDir.y,tangentDir.z,1);
				
			//If the last section was the first in the mark, set it's tangent and vectices
			if (lastSection.lastIndex == -1) {
				lastSection.tangent = section.tangent;
				lastSection.posl = lastSection.pos+tangentDir*(markWidth*0.5f);
				lastSection.posr = lastSection.pos-tangentDir*(markWidth*0.5f);
			}
		}
		// numMarks counts every section ever added, so the returned index is absolute and is
		// reduced modulo maxMarks on lookup.
		numMarks++;
		updated = true;
			
		//Return index
		return (numMarks-1);
	}
		
	void LateUpdate () {
			
		//Skip if we don't have to update the mesh
		if (!updated) return;			
		updated = false;
			
		//Regenerate mesh
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
			
		//Count elements
		int realMarks = 0;
		// This first pass only counts drawable sections, to size the arrays. A section is drawn
		// when its predecessor index is above numMarks - maxMarks, so no quad reaches back into a
		// reused slot. For example, with 1024 slots and 1100 sections, the predecessor must be
		// above 76.
		for (int i = 0 ; i < numMarks && i < maxMarks ; i++) {
			if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks-maxMarks) {
				realMarks++;
			}
		}		
				
		//Prepare arrays
		Vector3[] verts	 = new Vector3[realMarks*4];
		Vector3[] normals	 = new Vector3[realMarks*4];
		Vector4[] tangents	 = new Vector4[realMarks*4];
		Color[] colors	 = new Color[realMarks*4];
		Vector2[] uvs		= new Vector2[realMarks*4];
		int[] triangles	= new int[realMarks*6];
			
		realMarks = 0;
			
		for (int i = 0 ; i < numMarks && i < maxMarks ; i++) {
			if (skidmarks[i].lastIndex != -1 && skidmarks[i].lastIndex > numMarks-maxMarks) {
				markSection curr = skidmarks[i];
				markSection last = skidmarks[curr.lastIndex%maxMarks];
					
				//Set vertice pairs
				verts[realMarks*4] 	= last.posl;
				verts[realMarks*4+1] 	= last.posr;
				verts[realMarks*4+2] 	= curr.posl;
				verts[realMarks*4+3] 	= curr.posr;
					
				//Set texture coordinates
				uvs[realMarks*4] 	= new Vector2(0,0);
				uvs[realMarks*4+1] = new Vector2(1,0);
				uvs[realMarks*4+2] = new Vector2(0,1);
				uvs[realMarks*4+3] = new Vector2(1,1);

				//Set rest of things
				normals[realMarks*4]		= last.normal;
				normals[realMarks*4+1]	= last.normal;
				normals[realMarks*4+2]	= curr.normal;
				normals[realMarks*4+3]	= curr.normal;
					
				tangents[realMarks*4]		= last.tangent;
				tangents[realMarks*4+1]	= last.tangent;
				tangents[realMarks*4+2]	= curr.tangent;
				tangents[realMarks*4+3]	= curr.tangent;
					
				// The vertex colour is black and its alpha carries intensity, so opacity fades
				// from one section to the next.
				colors[realMarks*4]			= new Color(0,0,0,last.intensity);
				colors[realMarks*4+1]		= new Color(0,0,0,last.intensity);
				colors[realMarks*4+2]		= new Color(0,0,0,curr.intensity);
				colors[realMarks*4+3]		= new Color(0,0,0,curr.intensity);
				
				// Two triangles per quad, built from the quad's vertices 0,2,1 and 2,3,1.
				triangles[realMarks*6]			= realMarks*4;
				triangles[realMarks*6+2]		= realMarks*4+1;
				triangles[realMarks*6+1]		= realMarks*4+2;
				triangles[realMarks*6+3]		= realMarks*4+2;
				triangles[realMarks*6+5]		= realMarks*4+1;
				triangles[realMarks*6+4]		= realMarks*4+3;			
							
				realMarks++;
			}
		}
			
		//Assign it all
		mesh.vertices = verts;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.uv = uvs;
	}
}
