using UnityEngine;

// Frames of a sprite sheet of horizontalCount x verticalCount equal cells, numbered from the top left, row by row.
public class TextureMapper {
	public float width, height;
	int horizontalCount;

	public TextureMapper(int horizontalCount, int verticalCount) {
		this.horizontalCount = horizontalCount;
		width = 1f / horizontalCount;
		height = 1f / verticalCount;
	}

	// The lower left corner of the frame in UV coordinates.
	public Vector2 GetOffset(int frame) {
		return new Vector2((frame % horizontalCount) * width, 1f - (frame / horizontalCount + 1) * height);
	}
}
