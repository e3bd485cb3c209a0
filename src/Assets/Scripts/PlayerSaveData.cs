/// <summary>
/// An empty class that holds no fields and has no behaviour.
/// </summary>
public class PlayerSaveData {
	public PlayerSaveData(){
		
	}
}
