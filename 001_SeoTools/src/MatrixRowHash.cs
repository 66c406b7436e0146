/*
 * The hash of one row of a range together with the row's index, kept by the Distinct worksheet
 * function so that rows whose hashes match can then be compared cell by cell.
 */
namespace SeoTools
{
    public class MatrixRowHash
    {
        public int Row { get; }

        public int Hash { get; }

        private MatrixRowHash(int row, int hash)
        {
            Row = row;
            Hash = hash;
        }

        /// <summary>
        /// Combines the hashes of the row's cells in column order; an empty cell (null) counts
        /// as 0. Equal rows give equal hashes, as the cells' Equals and GetHashCode agree.
        /// </summary>
        public static MatrixRowHash GetFromRow(object[,] matrix, int row)
        {
            unchecked
            {
                var hash = 17;
                for (var col = 0; col <= matrix.GetUpperBound(1); col++)
                {
                    hash = hash * 31 + (matrix[row, col]?.GetHashCode() ?? 0);
                }
                return new MatrixRowHash(row, hash);
            }
        }
    }
}
