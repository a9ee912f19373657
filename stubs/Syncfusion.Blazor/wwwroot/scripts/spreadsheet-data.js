/*
 * Piece of the stand-in browser side of the spreadsheet (001), loaded by spreadsheet.js: data.
 * The filter popup (placed under the clicked filter button, closed by a click outside it), focus
 * of its checkboxes and search box, the filter buttons' look, and Ctrl+F / Ctrl+H for Find and
 * Replace; the component filters, sorts, finds and replaces on the server.
 */
(function () {
    var Spreadsheet = window.sfBlazor.Spreadsheet;
    var standIn = window.sfBlazor.SpreadsheetStandIn;

    // Filter buttons in the header cells of a filter range (the vendor icon font is absent).
    var CSS = [
        '.e-spreadsheet td.e-cell .e-filter-btn{float:right;position:relative;box-sizing:border-box;width:16px;height:16px;margin:1px 0 0 2px;border:1px solid #b0b0b0;border-radius:2px;background:#fff;cursor:pointer;font-weight:normal;font-style:normal;text-decoration:none}',
        '.e-spreadsheet td.e-cell .e-filter-btn:hover{background:#e6f2ea}',
        '.e-spreadsheet td.e-cell .e-filter-btn .e-filter-icon::before{content:"\\25BE";position:absolute;left:0;right:0;top:-2px;text-align:center;font-size:12px;line-height:16px;color:#333}',
        '.e-spreadsheet td.e-cell .e-filter-btn .e-filter-icon.e-filtered::before{content:"\\25BC";font-size:8px;color:#217346}',
        '.e-excelfilter .e-ftrchk{display:flex;align-items:center;gap:4px;padding:1px 4px;cursor:pointer;white-space:nowrap}',
        '.e-excelfilter .e-ftrchk.e-chkfocus{outline:1px dotted #217346}',
        '.e-spreadsheet .e-excelfilter input.e-selectall{display:inline-block!important}',
        '.e-excelfilter .e-checkboxlist{max-height:180px;overflow:auto;border:1px solid #e0e0e0;margin-top:4px}',
        '.e-excelfilter .e-searchcontainer{padding-top:4px}',
        '.e-excelfilter .e-searchinput{width:100%;box-sizing:border-box}',
        // The popup's menu (sort, clear, text/number filters) stands inline at its top.
        '.e-excelfilter .e-contextmenu-wrapper{position:static!important;box-shadow:none!important;border:none!important;border-bottom:1px solid #e0e0e0!important}'
    ].join('\n');

    // The open filter popup: its spreadsheet and dialog id.
    var openPopup = null;

    function popupElement() {
        return openPopup ? document.getElementById(openPopup.dialogId) : null;
    }

    // A mouse press outside the filter popup (and outside the menus and dialogs it opens) closes it;
    // so does a press on a filter button once the popup is hidden (left by its Custom Filter dialog).
    document.addEventListener('mousedown', function (e) {
        var dialog = popupElement();
        if (!dialog || !e.target.closest) { return; }
        var button = getComputedStyle(dialog).visibility === 'hidden' ? '' : '.e-filter-btn, ';
        if (dialog.contains(e.target) || e.target.closest(button + '.e-dialog, .e-popup, .e-contextmenu-wrapper, .e-menu-wrapper, .e-dropdown-popup, [role="listbox"], [role="menu"]')) { return; }
        var s = standIn.get(openPopup.dataId);
        openPopup = null;
        if (s) { s.dotnetRef.invokeMethodAsync('FilterPopupClose'); }
    }, true);

    // Places the popup under the button once it is shown (the dialog renders hidden first).
    function placePopup(dialogId, x, y) {
        var tries = 0;
        (function place() {
            var dialog = document.getElementById(dialogId);
            var shown = dialog && getComputedStyle(dialog).visibility !== 'hidden';
            if (!shown) {
                if (++tries < 100) { setTimeout(place, 30); }
                return;
            }
            var width = dialog.offsetWidth || 260;
            dialog.style.position = 'fixed';
            dialog.style.left = Math.max(0, Math.min(x, window.innerWidth - width - 4)) + 'px';
            dialog.style.top = Math.max(0, Math.min(y, window.innerHeight - dialog.offsetHeight - 4)) + 'px';
        })();
    }

    function attach(s) {
        // A press on a filter button selects its header cell (the popup's sort sorts by the active
        // cell's column); the component opens the popup from the button's click.
        // Ctrl+F and Ctrl+H open the Find and Replace dialog (not while a cell is edited).
        s.element.addEventListener('keydown', function (e) {
            var key = e.key.toLowerCase();
            if ((e.ctrlKey || e.metaKey) && !e.altKey && !e.shiftKey && (key === 'f' || key === 'h') && !standIn.editing(s) && !e.target.closest('.e-dialog')) {
                e.preventDefault();
                s.dotnetRef.invokeMethodAsync('FindAndReplaceDialogOpen');
            }
        });
    }

    var initialize = Spreadsheet.initialize;
    Spreadsheet.initialize = function (dataId, element) {
        var result = initialize.apply(this, arguments);
        var s = standIn.get(dataId);
        if (s && element) { standIn.addStyles('e-spreadsheet-data-style', CSS); attach(s); }
        return result;
    };

    // An edit ends (Enter, Tab, a click elsewhere): the component takes the formula bar's text as
    // a sheet mouse press brings it, which also gives the ribbon items back that editing turned
    // off (Sort & Filter among them).
    var focus = Spreadsheet.focus;
    Spreadsheet.focus = function (dataId, element, activeCell, sheet, isArrowKey, isEditEnd) {
        var result = focus.apply(this, arguments);
        var s = standIn.get(dataId);
        var bar = s && isEditEnd && s.element.querySelector('.e-formula-bar');
        var p = activeCell && standIn.parse(String(activeCell).split(':')[0]);
        if (bar && p && bar.value) {
            s.dotnetRef.invokeMethodAsync('MouseDownHandler', 'Content', null, null, false, p.row - 1, bar.value);
        }
        return result;
    };

    // The filter popup of a column is about to open: its position (below the column's filter button)
    // goes to the component, which then shows the popup.
    Spreadsheet.filterPopupRender = function (dataId, dialogId, uid) {
        var s = standIn.get(dataId);
        if (!s) { return; }
        var button = s.element.querySelector('.e-filter-btn[e-mappinguid="' + uid + '"]');
        var box = button ? button.getBoundingClientRect() : s.element.getBoundingClientRect();
        var x = Math.round(button ? box.left : box.left + box.width / 2 - 130), y = Math.round(button ? box.bottom + 2 : box.top + 40);
        openPopup = { dataId: dataId, dialogId: dialogId };
        s.dotnetRef.invokeMethodAsync('GetFilterIconPosition', String(x), String(y));
        placePopup(dialogId, x, y);
    };

    // Keeps the keyboard focus on the checkbox row just clicked (by its uid) after the re-render.
    Spreadsheet.focusFilterCheckBox = function (dataId, uid) {
        var dialog = popupElement() || document;
        var row = dialog.querySelector('.e-ftrchk[uid="' + uid + '"]');
        var box = row && (row.querySelector('input') || row);
        if (box && box.focus) { box.focus({ preventScroll: true }); }
    };

    // Focuses the filter popup's search box when it opens.
    Spreadsheet.focusExcelInput = function () {
        setTimeout(function () {
            var dialog = popupElement();
            var input = dialog && dialog.querySelector('.e-searchinput');
            if (input) { input.focus(); }
        }, 50);
    };

    // Empties the filter popup's search box (its cancel icon was clicked).
    Spreadsheet.searchClear = function (dataId, id) {
        var input = document.getElementById(id);
        if (input) { input.value = ''; input.focus(); }
    };
})();
