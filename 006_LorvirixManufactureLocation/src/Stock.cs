/*
 * Persists quantities of a ware, also called a lot shortcut, per location and article. Add reads
 * or creates the matching row through GetOrCreate and Get, applies a signed quantity and saves it.
 * A row that reaches zero is deleted by Save. When a location issues by FIFO or LIFO, IsAvaliable
 * and CanMove only allow the row at the head of the queue to be drawn from.
 */
#region

using System;
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Worm;

#endregion

namespace Lorvirix.Manufacture.Location
{
	public class Stock : DbObject<Stock>
	
	{
		
		public static StockIssueType IssueMethod = StockIssueType.None;
		private  Location   _location;
		
		
		public Stock()
		{
		}

		public Stock(string ware, global::Lorvirix.Manufacture.Location.Location location, double quantity)
		{
			Ware = ware;
			Location = location;
			// Rounds to 4 decimal places here, while Add rounds to 8.
			Quantity = Math.Round(quantity, 4);
		}

		[DbField ( FieldFlags.Required | FieldFlags.Indexed)]
		public string Ware { get; set; }
        
		[DbField ( FieldFlags.Required | FieldFlags.Indexed)]
		public int LocationId { get; set; }

		[DbField]
		public double Quantity { get; set; }

		[DbField]
		public int ArticleId { get; set; }

		public Location Location
		{
			get { return (_location) ?? (_location = DbObject<Location>.Get(LocationId)); }
			set
			{
				_location = value;
				// Assigning null keeps the old LocationId.
				if (_location != null)
					LocationId = _location.Id;
			}
		}

		public Article Article
		{
			get
			{
				return _article ?? (_article = DbObject<Article>.Get(ArticleId));
			}
		}

		public bool IsAvaliable
		{
			get
			{
				// Only rows with positive quantity are candidates. LIFO puts the newest id first
				// and FIFO the oldest. Other issue types add no ordering, so the query's first row
				// wins. The row is available only if it is that first one.
				var q = Location.StocksCommand.Where(s=> s.Quantity> 0);
				switch (Location.StockType)
				{
					case StockIssueType.Lifo:
						q = q.OrderByDesc(ls => ls.Id);
						break;
					case StockIssueType.Fifo:
						q = q.OrderBy(ls => ls.Id);
						break;
				}
				return q.Top(1).GetOrCreate().Id == Id;
			}
		}

		public IDbObjectCommand<LocationOperation> Operations
		{
			// Location operations in or out of this row's location for the same ware.
			get { return DbObject<LocationOperation>.Where(op => (op.SourceLocationId == LocationId || op.TargetLocationId == LocationId) && op.Ware == Ware); }
		}

		private ILot _lot;
		private Article _article;

		public ILot Lot
		{
			get
			{
				if (_lot != null)
					return _lot;
				// Lot is resolved lazily as the LotGroup whose shortcut is this ware and whose
				// article matches.
				_lot = DbObject<LotGroup>.Where(l => l.Shortcut == Ware && l.ArticleId == ArticleId).Get();
				return _lot;
			}
		}
		


		public static Stock Get(Location location, ILot lot, bool isAdd= false)
		{
			var ware = lot.Shortcut;
			var art = lot.ArticleId;
			// For removal, LIFO and FIFO pick the newest and oldest row. Additions under FIFO go
			// to the newest row. Other types try the cache before querying.
			var q = Where(ls => ls.LocationId == location.Id && ls.Ware == ware && ls.ArticleId == art);
			switch (location.StockType)
			{
				case StockIssueType.Lifo:
					return q.OrderByDesc(ls => ls.Id).Get();
				case StockIssueType.Fifo:
					if (!isAdd)
						return q.OrderBy(ls => ls.Id).Get();
					return q.OrderByDesc(ls => ls.Id).Get();
				default:
					return GetCached(ls => ls.LocationId == location.Id && ls.Ware == ware && ls.ArticleId == art) ?? q.Get();
			}
		}

		public static Stock GetOrCreate(Location location, ILot lot, bool isAdd = false)
		{
			var q = Get(location, lot, isAdd);
			// With a queue, a found row is reused only if CanMove allows it. Without a queue, any
			// found row is reused. Otherwise a new unsaved row with quantity 0 is returned.
			if (location.UseQueue && q != null && q.CanMove(isAdd) || (!location.UseQueue && q != null))
			{
				return q;
			}
			q = new Stock { LocationId = location.Id, Ware = lot.Shortcut, ArticleId = lot.ArticleId };
			return q;
		}

		private bool CanMove (bool isAdd)
		{
			// Removals need the head row. Under FIFO, additions must target the location's newest
			// row whatever its quantity. Other types accept any row.
			if (!isAdd)
			{
				return IsAvaliable;
			}
			switch (Location.StockType)
			{
				case StockIssueType.Lifo:
					return IsAvaliable;
				case StockIssueType.Fifo:
					return Location.StocksCommand.OrderByDesc(st=> st.Id).Get()?.Id == Id;
				default:
					return true;
			}
		}

		public static Result Add ( Location location, ILot lot, double quantity )
		{
			var result = new Result();
			// A positive quantity counts as adding and picks the row on that basis.
			var stock = GetOrCreate(location, lot, quantity > 0);
			var newQuantity = Math.Round(stock.Quantity + quantity, 8);
			// Nothing is saved if stock would go negative. For example, stock 3 plus -5 gives -2,
			// which returns the error.
			if (newQuantity < 0)
			{
				return result.AddError (string.Format ("Niewystarczająca ilość w lokalizacji '{0}' par:'{1}' il:'{2}' wpr:'{3}'", location.Shortcut, lot.Shortcut,newQuantity, quantity));
			}
			stock.Quantity = newQuantity;
			result.Append (stock.Save ());
			return result;
		}

		public static DbSet<Stock> Load(string ware, bool onlyAvaliable)
		{
			var q = Where(s => s.Ware == ware).Load();
			if (!onlyAvaliable)
				return q;
			// Availability is filtered in memory after loading every row of the ware.
			return new DbSet<Stock>(q.Where(s=> s.IsAvaliable), null);
		}

		

		public override Result Save()
		{
		    // Zero or negative quantity deletes the row instead of saving it.
		    if (!(Quantity > 0)) return Delete();
		    return base.Save();
        }

		public Stock GetAvaliable(int locationId)
		{
			return Where(s => s.LocationId == locationId).Load().FirstOrDefault(s => s.IsAvaliable);
		}

        
	}
}
