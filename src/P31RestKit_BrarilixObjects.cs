/*
 * Public fields holding one page of search items with its paging counts, or a deal with its shops.
 */
using System.Collections.Generic;

/// <summary>
/// Brarilix search result.
/// </summary>
public class BrarilixSearchResult
{
	public int current_page;
	public int total_page;
	public int total_item;
	/// <summary>
	/// Starts as an empty list, so a result with no items reads as zero entries rather than null.
	/// </summary>
	public List<BrarilixObject> data = new List<BrarilixObject>();
}

/// <summary>
/// Brarilix deal.
/// </summary>
public class BrarilixDeal
{
	public string description;
	public string offer;
	public BrarilixCategory category;
	public int nb;
	public bool national;
	public List<BrarilixShop> shops = new List<BrarilixShop>();
}
