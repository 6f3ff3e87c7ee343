/*
 * At start, negates every normal of the filter's mesh and swaps two indices of each triangle in
 * every submesh, flipping the winding so faces render from the other side; an attached
 * MeshCollider then receives that mesh.
 */
using UnityEngine;
 
// Flips the normals and the triangle winding of the mesh
 
[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour {
	void Start () {
 
		MeshFilter filter = GetComponent( typeof( MeshFilter ) ) as MeshFilter;
		if( filter != null )
		{
			Mesh mesh = filter.mesh;
			
			// Normals
			Vector3[] normals = mesh.normals;
			for( int i=0;i<normals.Length;i++ )
				normals[i] = -normals[i];
			mesh.normals = normals;
 
			// Triangles
			for( int m = 0; m < mesh.subMeshCount; m++ )
			{
				int[] triangles = mesh.GetTriangles(m);
				// Steps by three, one triangle per step, so a triangle (a,b,c) becomes (b,a,c).
				for( int i=0;i<triangles.Length;i+=3 )
				{
					int temp = triangles[i + 0];
					triangles[i + 0] = triangles[i + 1];
					triangles[i + 1] = temp;
				}
				mesh.SetTriangles( triangles, m );
			}
			
		}
		MeshCollider meshCollider = GetComponent<MeshCollider> ();
		if( meshCollider != null )
			meshCollider.sharedMesh = filter.mesh;
	}
}
