/*
 * Records one submesh of a MeshFilter for mesh combining; ToInstance reads the transform's world
 * matrix when called, not at construction.
 */
using UnityEngine;

public class CombineItem {
	public Mesh mesh;
	public Transform transform;
	public Renderer renderer;
	public int submesh;

	public CombineItem(MeshFilter mf, int subm) {
		mesh = mf.sharedMesh;
		transform = mf.transform;
		renderer = mf.renderer;
		submesh = subm;
	}

	public CombineInstance ToInstance() {
		CombineInstance ci = new CombineInstance();

		ci.mesh = mesh;
		ci.transform = transform.localToWorldMatrix;
		ci.subMeshIndex = submesh;

		return ci;
	}
}
