using System;

namespace JalvoRia.ExcelCreator.Xls
{
        /// <summary>
        /// Class passed to CustomPageSaved event handler of PdfCreator class
        /// </summary>
        public class ImagePageSavedEventArgs : EventArgs {
            private readonly int pageNumber;
            private readonly int totalPage;
            /// <summary>
            /// Starts false, so output continues unless a handler sets Stop.
            /// </summary>
            private bool stop;
            /// <summary>
            /// Not readonly, but only the constructor assigns it and no setter exists.
            /// </summary>
            private System.Drawing.Image image;
            /// <summary>
            /// Initialize event handler
            /// </summary>
            /// <param name="pageNumber">Page number being output</param>
            /// <param name="totalPage">Total number of pages</param>
            public ImagePageSavedEventArgs(int pageNumber, int totalPage, System.Drawing.Image image) {
                // Values are stored unchecked, so pageNumber is never compared with totalPage and
                // either may be zero or negative.
                this.pageNumber = pageNumber;
                this.totalPage = totalPage;
                // The reference is kept as passed, possibly null; this class never disposes it.
                this.image = image;
            }

            /// <summary>
            /// Page number being output
            /// </summary>
            public int PageNumber {
                get { return pageNumber; }
            }

            /// <summary>
            /// Total number of pages
            /// </summary>
            public int TotalPage {
                get { return totalPage; }
            }

            /// <summary>
            /// Set True to suspend output (implicit setting)
            /// </summary>
            public bool Stop {
                get { return stop; }
                set { stop = value; }
            }
            /// <summary>
            /// Get the instance of Image object.
            /// </summary>
            public System.Drawing.Image Image {
                get { return image; }
            }
        }
}
