/*
 * Stand-in browser side of the spreadsheet (001): the sfBlazor.Spreadsheet functions the component
 * calls through JS interop, and only those. The component renders the sheet itself (cells are
 * td.e-cell elements whose data-uid is their address); this script reports the sheet size, opens
 * and reads workbook files chosen in the browser, downloads saved files, places and reads the cell
 * editor, marks the selection, and forwards undo/redo keys to the component's JSInvokable handlers.
 */
window.sfBlazor = window.sfBlazor || {};
(function () {
    var instances = {};
    var CHUNK = 32000;

    function get(dataId) { return instances[dataId]; }

    function cell(root, address) {
        return address ? root.querySelector('td.e-cell[data-uid="' + String(address).split(':')[0] + '"]') : null;
    }

    // "B3" -> {row: 3, col: 2}
    function parse(address) {
        var m = /^([A-Z]+)(\d+)$/i.exec(address || '');
        if (!m) { return null; }
        var col = 0;
        for (var i = 0; i < m[1].length; i++) { col = col * 26 + (m[1].toUpperCase().charCodeAt(i) - 64); }
        return { row: parseInt(m[2], 10), col: col };
    }

    function markSelection(dataId, range, activeCell) {
        var s = get(dataId);
        if (!s) { return; }
        s.element.querySelectorAll('td.e-cell.e-selected').forEach(function (td) { td.classList.remove('e-selected'); td.style.outline = ''; });
        (range || '').split(' ').forEach(function (part) {
            var ends = part.split(':');
            var a = parse(ends[0]), b = parse(ends[1] || ends[0]);
            if (!a || !b) { return; }
            s.element.querySelectorAll('td.e-cell[data-uid]').forEach(function (td) {
                var p = parse(td.getAttribute('data-uid'));
                if (p && p.row >= Math.min(a.row, b.row) && p.row <= Math.max(a.row, b.row) && p.col >= Math.min(a.col, b.col) && p.col <= Math.max(a.col, b.col)) {
                    td.classList.add('e-selected');
                }
            });
        });
        var active = cell(s.element, activeCell || (range || '').split(' ').pop());
        if (active) { active.style.outline = '2px solid #217346'; active.style.outlineOffset = '-2px'; }
    }

    function sizeArgs(element) {
        var width = Math.max(element.clientWidth || 0, 640);
        return { axis: '', scrollerWidth: width, scrollbarWidth: 17, startColumnIndex: 1, virtualTableWidth: width };
    }

    function noop() { }

    window.sfBlazor.Spreadsheet = {
        initialize: function (dataId, element, options, dotnetRef) {
            if (!element) { return; }
            var state = { element: element, dotnetRef: dotnetRef, options: options, files: {} };
            instances[dataId] = state;
            dotnetRef.invokeMethodAsync('SetHeightAndWidth', sizeArgs(element));
            var input = element.querySelector('#e-spreadsheet-open');
            if (input) {
                input.addEventListener('change', function () {
                    var file = input.files && input.files[0];
                    if (!file) { return; }
                    file.arrayBuffer().then(function (buffer) {
                        var bytes = new Uint8Array(buffer);
                        var id = 'file' + Date.now();
                        var chunks = [];
                        for (var i = 0; i < bytes.length; i += CHUNK) { chunks.push(bytes.subarray(i, i + CHUNK)); }
                        state.files[id] = chunks;
                        input.value = '';
                        dotnetRef.invokeMethodAsync('LoadDocumentFromClientSide', { id: id, byteSize: bytes.length, length: chunks.length }, file.name);
                    });
                });
            }
            element.addEventListener('keydown', function (e) {
                var key = e.key.toLowerCase();
                if ((e.ctrlKey || e.metaKey) && (key === 'z' || key === 'y')) {
                    e.preventDefault();
                    dotnetRef.invokeMethodAsync('KeyActionHandler', key, true);
                }
            });
        },
        destroy: function (dataId) { delete instances[dataId]; },
        updateOptions: function (dataId, options) { var s = get(dataId); if (s) { s.options = options; } },
        updateWorkbookOptions: noop,
        contentReady: function (dataId, options) { var s = get(dataId); if (s && options) { s.options = options; } },
        onDataLoadComplete: noop,
        updateSheetPanelSize: function (dataId) {
            var s = get(dataId);
            if (s) { s.dotnetRef.invokeMethodAsync('SetHeightAndWidth', sizeArgs(s.element)); }
        },
        focus: function (dataId, element, activeCell) {
            var s = get(dataId);
            var target = element || (s && cell(s.element, activeCell)) || (s && s.element);
            if (target && target.focus) { target.focus(); }
        },
        focusActiveCellInSheet: function (dataId, activeCell) { window.sfBlazor.Spreadsheet.focus(dataId, null, activeCell); },
        finalizeActiveElement: noop,
        initSelection: function (dataId, range, sheetIndex, activeCell) { markSelection(dataId, range, activeCell); },
        selectRange: function (dataId, options, range, activeCell) { markSelection(dataId, range, activeCell); },
        showSelectionElements: function (dataId, options) {
            var sheet = options && (options.currentSheet || options.CurrentSheet);
            if (sheet) { markSelection(dataId, sheet.selectedRange || sheet.SelectedRange, sheet.activeCell || sheet.ActiveCell); }
        },
        hideSelectionElements: function (dataId) { markSelection(dataId, ''); },
        setActiveCell: function (dataId, address) { markSelection(dataId, address, address); },
        highlightHeaders: noop,
        clearCopyIndicator: noop,
        // Places the editor over the active cell with the cell's text and focuses it.
        refreshEditor: function (dataId, editorId, cellRef, isEdit, activeCell) {
            var s = get(dataId);
            if (!s) { return; }
            var editor = editorId ? document.getElementById(editorId) : s.element.querySelector('.e-spreadsheet-edit');
            var td = cell(s.element, activeCell);
            if (!editor || !td) { return; }
            var box = td.getBoundingClientRect();
            editor.style.position = 'fixed';
            editor.style.left = box.left + 'px';
            editor.style.top = box.top + 'px';
            editor.style.minWidth = box.width + 'px';
            editor.style.minHeight = box.height + 'px';
            editor.style.display = 'block';
            editor.style.background = '#fff';
            editor.style.zIndex = 10;
            if (isEdit) { editor.textContent = td.textContent; }
            editor.focus();
        },
        selectAllAndFocusEditor: function (dataId, editor) { if (editor && editor.focus) { editor.focus(); } },
        getEditedValue: function (dataId, editor) { return [editor ? editor.innerText.replace(/\n$/, '') : '']; },
        exitEditMode: function (dataId, editor) {
            if (editor) { editor.textContent = ''; editor.style.display = 'none'; }
        },
        isFormulaNotComplete: function () { return false; },
        getFormulaPosition: function (dataId) {
            var s = get(dataId);
            var editor = s && s.element.querySelector('.e-spreadsheet-edit');
            var box = editor ? editor.getBoundingClientRect() : { bottom: 0, left: 0 };
            return [box.bottom, box.left];
        },
        getActiveCellPosition: function (dataId, address) {
            var s = get(dataId);
            var td = s && cell(s.element, address);
            var box = td ? td.getBoundingClientRect() : { left: 0, bottom: 0 };
            return [box.left, box.bottom];
        },
        positionFormulaSuggestions: noop,
        insertFunctionSelection: noop,
        setDateTimeInputText: function (element, text) { if (element) { element.value = text; } },
        refreshTrackHeight: noop,
        updateScroller: noop,
        scrollbarUpdation: noop,
        scrollToCell: function (dataId, address) {
            var s = get(dataId);
            var td = s && cell(s.element, address);
            if (td && td.scrollIntoView) { td.scrollIntoView({ block: 'nearest', inline: 'nearest' }); }
        },
        updateHiddenRows: noop,
        updateRowHeights: noop,
        resizeActiveCellHeight: noop,
        preventResizeAction: noop,
        toggleFormulaBar: noop,
        storeUnlockedRanges: noop,
        searchClear: noop,
        applyFilter: noop,
        filterPopupRender: noop,
        focusFilterCheckBox: noop,
        focusExcelInput: function (dataId, element) { if (element && element.focus) { element.focus(); } },
        focusHyperlinkDialog: noop,
        openWindow: function (url) { window.open(url, '_blank', 'noopener'); },
        // Clipboard: the component keeps the copied range; the system clipboard gets the text.
        clipboardActions: noop,
        updateClipboardValue: function (dataId, text) { if (navigator.clipboard && text) { navigator.clipboard.writeText(String(text)).catch(noop); } },
        clipboardImageActions: noop,
        clipboardChartActions: noop,
        // Images and charts are rendered by the component; overlays need no browser work here.
        imageInsert: noop,
        createImage: noop,
        removeImage: noop,
        updateImagePositions: noop,
        updateImageUndoRedo: noop,
        upgradeChartToOverlay: noop,
        removeChartSelection: noop,
        removeChartOverlay: noop,
        removeActiveOverlay: noop,
        removeSheetOverlays: noop,
        registerWebMcpTools: noop,
        openWorkbook: function (dataId) {
            var s = get(dataId);
            var input = s && s.element.querySelector('#e-spreadsheet-open');
            if (input) { input.click(); }
        },
        getBytes: function (dataId, id, index) {
            var s = get(dataId);
            var chunks = s && s.files[id];
            var chunk = chunks ? chunks[index] : null;
            if (chunks && index === chunks.length - 1) { delete s.files[id]; }
            return chunk;
        },
        exportSave: function (fileName, base64) {
            var link = document.createElement('a');
            link.href = 'data:application/octet-stream;base64,' + base64;
            link.download = fileName;
            document.body.appendChild(link);
            link.click();
            link.remove();
        }
    };
})();
