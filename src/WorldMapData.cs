	/// <summary>
	/// Plain record for one world map; its inclusive level range, frist to last, is what
	/// WorldMapDataManager uses to find the world for a level.
	/// </summary>
	public class WorldMapData
	{
		public int id;
		public string name;
		public int frist;
		public int last;
		public string food;
		public string map;
		public int bossIndex;
		public int unlockstar;
		
		
		public WorldMapData (int _id,string _name,int _frist,int _last,string _food,string _map,int _bossIndex,int _unlockstar)
		{
			id = _id;
			name = _name;
			frist = _frist;
			last = _last;
			food = _food;
			map = _map;
			bossIndex = _bossIndex;
			unlockstar = _unlockstar;
		}
		
}
