// GridTable includes this script by its web resource name. Nothing in the grid calls into it,
// and AjaxPro's own client scripts come from AjaxPro, so it holds no code.
