/*
 * Holds loot tallies for one enemy type and writes them as a single Enemy XML element under a
 * given root, with raw counts and per-enemy ratios.
 */
using System;
using System.Xml;

public class EnemySummary {
	public String enemyId;
	public int count;
	public int lootTotalCount;
	public int[] normalCount=new int[5];
	public int[] stoneCount=new int[5];
	public int moneyCount;
	public int vanityCount;
	
	public EnemySummary()
	{
		
	}
	
	public void ToXml(XmlDocument doc,XmlElement root)
	{
		XmlElement ele=doc.CreateElement("Enemy");
		ele.SetAttribute("id",enemyId);
		ele.SetAttribute("EnemyCount",count.ToString());
		ele.SetAttribute("LootCount",lootTotalCount.ToString());
		ele.SetAttribute("moneyCount",moneyCount.ToString());
		ele.SetAttribute("vanityCount",vanityCount.ToString());
		// The five-slot arrays are indexed by EnumRareLevel from white up to max, so they need a
		// slot for every level in that range.
		for(EnumRareLevel l=EnumRareLevel.white;l<EnumRareLevel.max;l++)
		{
			ele.SetAttribute(l.ToString()+"_n",normalCount[(int)l].ToString());
		}
		for(EnumRareLevel l=EnumRareLevel.white;l<EnumRareLevel.max;l++)
		{
			ele.SetAttribute(l.ToString()+"_s",stoneCount[(int)l].ToString());
		}
		// A zero enemy count is treated as one to avoid dividing by zero, so the ratios then equal
		// the raw counts; otherwise 1 money drop over 3 enemies writes 0.3333.
		int c=this.count==0?1:this.count;
		ele.SetAttribute("moneyCount_p",((float)moneyCount/(float)c).ToString("f4"));
		ele.SetAttribute("vanityCount_p",((float)vanityCount/(float)c).ToString("f4"));
		for(EnumRareLevel l=EnumRareLevel.white;l<EnumRareLevel.max;l++)
		{
			ele.SetAttribute(l.ToString()+"_np",((float)normalCount[(int)l]/(float)c).ToString("f4"));
		}
		for(EnumRareLevel l=EnumRareLevel.white;l<EnumRareLevel.max;l++)
		{
			ele.SetAttribute(l.ToString()+"_sp",((float)stoneCount[(int)l]/(float)c).ToString("f4"));
		}
		root.AppendChild(ele);
	}
}
