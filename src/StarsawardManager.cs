/*
 * Groups star award records by id: Init appends each record to its id's list, creating the list on
 * first use, and getawarddata returns that stored list or null for an unknown id.
 */
using System.Collections.Generic;


public class Starsaward
{
		public  int id;
		public int level;
		public int itemID;
		public int num;
		public int stars;

		public Starsaward (int _id, int _level, int _itemID, int _num,int _stars)
		{
		id = _id;
		level = _level;
		itemID = _itemID;
		num = _num;
		stars = _stars;
		}
}

public class StarsawardManager
{
		private static Dictionary<int, List<Starsaward>> awards = new Dictionary<int, List<Starsaward>> ();
		public static void Init (int id, int level,int itemID, int num,int stars)
		{
		List<Starsaward> awardlist=getawarddata(id);
		if(awardlist == null)
		{
			awardlist=new List<Starsaward>();
			awards.Add (id, awardlist);
		}
		Starsaward award = new Starsaward (id, level, itemID, num, stars);
		awardlist.Add (award);
		}
		public static List<Starsaward> getawarddata (int id)
		{
		List<Starsaward> awardlist;
		// TryGetValue leaves the list null when the id is absent, which Init uses to decide to
		// create it.
		StarsawardManager.awards.TryGetValue (id, out awardlist);
			return awardlist;
		}

}
