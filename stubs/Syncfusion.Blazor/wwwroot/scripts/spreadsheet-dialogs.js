/*
 * Piece of the stand-in browser side of the spreadsheet (001), loaded by spreadsheet.js: dialogs.
 * Focus in the hyperlink dialog when it opens, following a link in a new window, and the unlocked
 * ranges of a protected sheet (kept for the selection).
 */
(function () {
    var SI = window.sfBlazor.SpreadsheetStandIn;
    var S = window.sfBlazor.Spreadsheet;

    // The first enabled input of the open hyperlink dialog takes the focus; what is typed in its
    // reference cell box goes to the component as the link's cell.
    S.focusHyperlinkDialog = function (dataId) {
        var s = SI.get(dataId);
        setTimeout(function () {
            var dialog = document.querySelector('.e-hyperlink-dlg');
            if (!dialog) { return; }
            var input = dialog.querySelector('input.e-input:not([disabled])');
            if (input) { input.focus(); }
            if (s && !dialog.hyperlinkKeyUp) {
                dialog.hyperlinkKeyUp = true;
                dialog.addEventListener('keyup', function (e) {
                    if (e.target.closest('.e-cell-reference-txtbox')) {
                        s.dotnetRef.invokeMethodAsync('KeyUpHandler', e.target.value.toUpperCase());
                    }
                });
            }
        }, 100);
    };

    S.openWindow = function (url, target) { window.open(url, target || '_blank', 'noopener'); };

    // The unlocked ranges of the protected active sheet ("A1:B3" addresses).
    S.storeUnlockedRanges = function (dataId, ranges, options) {
        var s = SI.get(dataId);
        if (!s) { return; }
        s.unlockedRanges = ranges || [];
        if (options) { s.options = options; }
    };
})();
