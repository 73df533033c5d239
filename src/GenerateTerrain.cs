/*
 * Reshapes a mesh strip into terrain. Initialize picks the strip's material by its Location and
 * caches its vertices. UpdateTerrain then rewrites vertex heights from Perlin noise with a
 * parabolic rise away from x = 0, and rebuilds the collider. Initialize must run before
 * UpdateTerrain.
 */
using UnityEngine;

public class GenerateTerrain : MonoBehaviour {
	public enum Location {Left, Middle, Right};
	private Mesh mesh;
	private Vector3[] verticies;
	private float xOffset;
	public Location meshLocation;

	private MeshCollider col;
	
	public void Initialize () {
		mesh = GetComponent<MeshFilter>().mesh;

		if (meshLocation == Location.Left){
			GetComponent<MeshRenderer>().material = ChaseManager.instance.background.leftTexture;
		}else if (meshLocation == Location.Middle){
			GetComponent<MeshRenderer>().material = ChaseManager.instance.background.middleTexture;
		}else{
			GetComponent<MeshRenderer>().material = ChaseManager.instance.background.rightTexture;
		}
		verticies = mesh.vertices;
		
		xOffset = verticies[0].x;
		foreach (Vector3 v in verticies){
			if (v.x < xOffset){
				xOffset = v.x;
			}
		}
		// xOffset is the magnitude of the smallest vertex x. For x from -5 to 5 it is 5, so the
		// leftmost vertex samples noise at the strip's local x.
		xOffset = Mathf.Abs(xOffset);
	}
	
	public void UpdateTerrain (int heightScale, float detailScale, float parabolicScale, float zOffset) {
		Destroy(gameObject.GetComponent<MeshCollider>());
		for (int i = 0; i < verticies.Length; i++){
			// A detailScale of 0 would divide by zero, so the strip stays flat at 0.1 ×
			// heightScale instead.
			if (detailScale != 0f){
				verticies[i].y = Mathf.PerlinNoise((verticies[i].x + transform.localPosition.x + xOffset)/detailScale, (verticies[i].z + transform.localPosition.z + zOffset)/detailScale) * heightScale;
			}else{
				verticies[i].y = 0.1f * heightScale;
			}
			// Height grows with the square of x: at x 3, with heightScale 2 and parabolicScale
			// 0.5, the factor is (9 + 2) × 0.5 = 5.5.
			verticies[i].y = verticies[i].y * (Mathf.Pow(verticies[i].x + transform.localPosition.x, 2f) + heightScale) * parabolicScale;
		}
		mesh.vertices = verticies;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		// A new MeshCollider takes the reshaped mesh.
		gameObject.AddComponent<MeshCollider>();
	}
	
	private void Update () {
		
	}
}
