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

    // Icon-set icons (the vendor theme's icon font is absent): per set, the best icon first, as
    // the cell's e-<set>-<n> class numbers them.
    var G = '#63BE7B', Y = '#FFC000', O = '#F79646', R = '#F8696B', K = '#808080', B = '#4F81BD';
    var ICONS = {
        '3arrows': [['\u25B2', G], ['\u25BA', Y], ['\u25BC', R]],
        '3arrowsgray': [['\u25B2', K], ['\u25BA', K], ['\u25BC', K]],
        '3triangles': [['\u25B2', G], ['\u25AC', Y], ['\u25BC', R]],
        '4arrows': [['\u25B2', G], ['\u25E5', Y], ['\u25E2', O], ['\u25BC', R]],
        '4arrowsgray': [['\u25B2', K], ['\u25E5', K], ['\u25E2', K], ['\u25BC', K]],
        '5arrows': [['\u25B2', G], ['\u25E5', G], ['\u25BA', Y], ['\u25E2', O], ['\u25BC', R]],
        '5arrowsgray': [['\u25B2', K], ['\u25E5', K], ['\u25BA', K], ['\u25E2', K], ['\u25BC', K]],
        '3trafficlights': [['\u25CF', G], ['\u25CF', Y], ['\u25CF', R]],
        '3rafficlights2': [['\u25CF', G], ['\u25CF', Y], ['\u25CF', R]],
        '4trafficlights': [['\u25CF', G], ['\u25CF', Y], ['\u25CF', R], ['\u25CF', '#000']],
        '3signs': [['\u25CF', G], ['\u25B2', Y], ['\u25C6', R]],
        '4redtoblack': [['\u25CF', R], ['\u25CF', '#F4B6B6'], ['\u25CF', K], ['\u25CF', '#000']],
        '3symbols': [['\u2714', G], ['!', Y], ['\u2716', R]],
        '3symbols2': [['\u2714', G], ['!', Y], ['\u2716', R]],
        '3flags': [['\u2691', G], ['\u2691', Y], ['\u2691', R]],
        '3stars': [['\u2605', Y], ['\u2BEA', Y], ['\u2606', Y]],
        '4rating': [['\u2587', B], ['\u2585', B], ['\u2583', B], ['\u2581', B]],
        '5rating': [['\u2587', B], ['\u2586', B], ['\u2584', B], ['\u2582', B], ['\u2581', B]],
        '5quarters': [['\u25CF', K], ['\u25D5', K], ['\u25D1', K], ['\u25D4', K], ['\u25CB', K]],
        '5boxes': [['\u25A0', B], ['\u25A9', B], ['\u25A6', B], ['\u25A4', B], ['\u25A1', B]]
    };
    (function addIconStyles() {
        if (document.getElementById('e-spreadsheet-iconset-style')) { return; }
        var rules = ['.e-spreadsheet .e-iconsetspan{float:left;width:14px;text-align:center;font-size:12px}',
            // The in-cell list of a list validation: its arrow at the right edge of the active cell.
            '.e-spreadsheet td.e-cell:has(.e-validation-list){position:relative;overflow:visible}',
            '.e-spreadsheet .e-validation-list{position:absolute;right:-18px;top:0;bottom:0;display:flex;align-items:center;z-index:4}',
            '.e-spreadsheet .e-cell-validation-dropdown{width:16px!important;height:100%;background:#f3f3f3;border:1px solid #c8c8c8;box-sizing:border-box}',
            '.e-spreadsheet .e-cell-validation-dropdown .e-ddl-value{display:none}',
            '.e-spreadsheet .e-cell-validation-dropdown .e-ddl-icon{padding:0!important;width:100%;text-align:center;font-size:11px}',
            // The Name Manager's list: a name, its range, and its edit and delete buttons.
            '.e-spreadsheet-name-manager-list .e-list-parent{list-style:none;margin:0;padding:0}',
            '.e-spreadsheet-name-manager-list .e-named-range{display:flex;justify-content:space-between;align-items:center;padding:2px 4px;border-bottom:1px solid #eee}',
            '.e-spreadsheet-name-manager-list .e-list-item-header{font-weight:600;margin-right:10px}',
            '.e-spreadsheet-name-manager-list .e-list-content{color:#555}',
            '.e-spreadsheet-name-manager-list .e-btn-icon{border:none;background:transparent;cursor:pointer;padding:0 4px}',
            '.e-spreadsheet-name-manager-list .e-edit::before{content:"\u270E"}',
            '.e-spreadsheet-name-manager-list .e-trash::before{content:"\u2715"}'];
        Object.keys(ICONS).forEach(function (set) {
            ICONS[set].forEach(function (icon, i) {
                rules.push('.e-spreadsheet .e-' + set + '-' + (i + 1) + '::before{content:"' + icon[0] + '";color:' + icon[1] + '}');
            });
        });
        SI.addStyles('e-spreadsheet-iconset-style', rules.join('\n'));
    })();

    // On a protected sheet a locked cell (data-editable="false") opens no editor: typing in it
    // goes to the component as the double click it answers with the protection alert.
    var initialize = S.initialize;
    S.initialize = function (dataId, element) {
        var result = initialize.apply(this, arguments);
        var s = SI.get(dataId);
        if (s && element) {
            element.addEventListener('keydown', function (e) {
                if (SI.editing(s) || e.key.length !== 1 || e.ctrlKey || e.metaKey || e.altKey) { return; }
                var tag = e.target.tagName;
                if (tag === 'INPUT' || tag === 'TEXTAREA' || e.target.isContentEditable) { return; }
                var td = SI.cell(element, s.active);
                if (td && td.getAttribute('data-editable') === 'false') {
                    e.preventDefault();
                    e.stopPropagation();
                    td.dispatchEvent(new MouseEvent('dblclick', { bubbles: true }));
                }
            }, true);
        }
        return result;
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
