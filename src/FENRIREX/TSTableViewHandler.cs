/*
 * Supplies a TSTableView with row count, per-row size and cells, plus empty selection and reorder
 * hooks, all virtual so a subclass can replace them; the defaults give zero rows and no cell.
 */
using UnityEngine;


namespace FENRIREX{
	public class TSTableViewHandler : MonoBehaviour {
		[SerializeField] protected RectTransform		referenceCellSize;
		[SerializeField][Tooltip( "The default size that cells will have when they are created" )]
		protected Vector2		defaultCellSize		= Vector2.zero;

		public virtual uint GetNumberOfRows( TSTableView tableView ) { return 0; }
		
		/// <summary>
		/// Returns the reference cell's rect size for every index when one is assigned, ignoring
		/// defaultCellSize; otherwise every row gets defaultCellSize, which stays zero unless set.
		/// </summary>
		public virtual Vector2 GetSizeForRowAtIndex( TSTableView tableView, int index ) {
			if( referenceCellSize != null )
				return new Vector2( referenceCellSize.rect.width, referenceCellSize.rect.height );
			return defaultCellSize;
		}
		
		public virtual TSTableViewCell GetCellForRowAtIndex( TSTableView tableView, int index ) { return null; }
		
		public virtual void WillSelectCellAtIndex( TSTableView tableView, int index ) {}
		public virtual void DidSelectCellAtIndex( TSTableView tableView, int index ) {}
		public virtual void WillDeselectCellAtIndex( TSTableView tableView, int index ) {}
		public virtual void DidDeselectCellAtIndex( TSTableView tableView, int index ) {}

		public virtual void InfiniteListReorderIndex( TSTableView tableView, int oldIndex, int newIndex ) {}
	}
}
