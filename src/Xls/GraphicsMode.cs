namespace JalvoRia.ExcelCreator.Xls
{   
    /// <summary>
    /// Pdf를 출력하기 위한 gdi개체에서 필요한 Mode 지정
    /// Pdf 출력시 사용
    /// </summary>
	public enum GraphicsMode {
        /// <summary>
        /// 그래픽 객체 생성. 
        /// </summary>
		Graphics,
        /// <summary>
        /// PDF 객체 생성
        /// </summary>
		Pdf,
        /// <summary>
        /// Calc 문서 객체 생성
        /// </summary>
		Calc
    }
}
