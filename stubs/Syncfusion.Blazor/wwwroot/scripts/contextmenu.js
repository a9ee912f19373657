/*
 * Stand-in browser side of the context menu (Parts/SpreadsheetWidgets.cs, SfContextMenu): a right
 * click inside the menu's target element asks the component to open at the pointer, and a press
 * outside the open menu or Escape asks it to close. The browser's own menu is kept from showing.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.ContextMenu = (function () {
    var menus = [];

    function isOpen(wrapper) { return !!wrapper && wrapper.style.display !== 'none'; }

    // Menus whose target left the page (the component went away) are dropped.
    function live() {
        menus = menus.filter(function (m) { return !!document.querySelector(m.target); });
        return menus;
    }

    function closeOpen() {
        var anyOpen = Array.prototype.some.call(document.querySelectorAll('.e-contextmenu-wrapper'), isOpen);
        if (anyOpen) { live().forEach(function (menu) { menu.dotNetRef.invokeMethodAsync('CloseFromBrowserAsync'); }); }
    }

    document.addEventListener('contextmenu', function (e) {
        live().forEach(function (menu) {
            if (e.target.closest && e.target.closest(menu.target)) {
                e.preventDefault();
                menu.dotNetRef.invokeMethodAsync('OpenFromBrowserAsync', e.clientX, e.clientY);
            }
        });
    });

    document.addEventListener('mousedown', function (e) {
        var inside = Array.prototype.some.call(document.querySelectorAll('.e-contextmenu-wrapper'), function (w) { return isOpen(w) && w.contains(e.target); });
        if (!inside && e.button === 0) { closeOpen(); }
    }, true);

    document.addEventListener('keydown', function (e) {
        if (e.key === 'Escape') { closeOpen(); }
    }, true);

    return {
        register: function (target, dotNetRef) {
            menus = menus.filter(function (m) { return m.target !== target; });
            menus.push({ target: target, dotNetRef: dotNetRef });
        }
    };
})();
