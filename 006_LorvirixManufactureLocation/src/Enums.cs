/*
 * Enumerations for stand and location handling: how a stand link was made, stand usage kinds and
 * what they hang off, operation kinds, location kinds and the order in which stock is issued.
 */
#region

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

#endregion

namespace Lorvirix.Manufacture.Location
{
	
	public enum LinkType
	{
		Planned,
		Assigned
	}

    
    public enum StandAi
    {
        /// <summary>
        /// Display gives each usage a long name, a one-letter short name and a colour group; three
        /// kinds share the Blue group.
        /// </summary>
        [Display(Name ="Produkcja", ShortName = "P", GroupName = "Yellow")]
        Manufacture=0,
        [Display(Name ="Braki", ShortName = "B", GroupName ="Red")]
        Scrap = 1,
        [Display(Name ="Odbiór własny", ShortName = "O", GroupName ="Blue")]
        Own = 2,
        [Display(Name ="Zewnętrzne, zwrotne", ShortName = "Z", GroupName = "Blue")]
        Returnable,
        [Display(Name ="Zewnętrzne, jednorazowe", ShortName = "J", GroupName = "Blue")]
        Disposable
    }
    public enum StandParent
    {
        Document, DocumentLine
    }

    public enum OperationType
	{
		Income,
		Outcome,
		Shift,
		Dump
	}

	public enum LocationType
	{
		[Description ( "Magazyn" )]
		Store,

		[Description ( "Maszyna" )]
		Machine
	}

	/// <summary>
	/// Stock uses this as a location's StockType to order Stock rows when picking one to issue from
	/// or add to.
	/// </summary>
	public enum StockIssueType
	{
		[Description ( "Domyślny" )]
		None,

		[Description ( "Kolejka LIFO" )]
		Lifo,

		[Description ( "Wg partii" )]
		Lot,

		[Description ( "Kolejka FIFO" )]
		Fifo
	}
}
